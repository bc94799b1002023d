namespace HighriseAPI.Models.Entity
{
    public class BaseResponse
    {
        public bool IsSuccess { get; set; } = false;
        public string ClientMessage { get; set; }
        public string Data { get; set; }
    }
}
