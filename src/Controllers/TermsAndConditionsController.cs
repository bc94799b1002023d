/*
 * Exposes terms-and-conditions operations as POST actions. Each action passes its request body to
 * the injected ITermsAndConditionsRepo and wraps the outcome in a BaseResponse. Every action has
 * the same shape: it starts with IsSuccess false, calls the repository once, and on return marks
 * success and stores the returned DataSet in Data as JSON text. Any exception ends the call with
 * its message in ClientMessage, and the action still returns normally. Callers therefore learn of
 * failures from the response body rather than from an unhandled exception.
 */
using HighriseAPI.Models.DataModel.Interface;
using HighriseAPI.Models.Entity;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using System.Data;
using System.Data.SqlClient;


namespace HighriseAPI.Controllers
{
    /// <summary>
    /// The route uses the class name without its Controller suffix plus the method name, so
    /// TAndC_Header_Get is reached at TermsAndConditions/TAndC_Header_Get. With ApiController, the
    /// dictionary parameters bind from the JSON request body.
    /// </summary>
    [Route("[controller]/[action]")]
    [ApiController]
    public class TermsAndConditionsController : ControllerBase
    {
         /// <summary>
         /// The repository is supplied by dependency injection. Every action delegates its database
         /// work to it, and the controller keeps no state of its own between requests.
         /// </summary>
         public ITermsAndConditionsRepo TermsAndConditionsRepo { get; }
        public TermsAndConditionsController(ITermsAndConditionsRepo _TermsAndConditionsRepo)
        {
            TermsAndConditionsRepo = _TermsAndConditionsRepo;
        }
        /// <summary>
        /// Get terms and CondiTions details
        /// </summary> 
        [HttpPost]
        public BaseResponse TAndC_Details_Get(Dictionary<string, object> objData)
        {
            // Failure is the default, so any path that leaves the try early returns an
            // unsuccessful response.
            BaseResponse resp = new BaseResponse();
            resp.IsSuccess = false;
            try
            {
                // The request dictionary is passed through unchanged, and the repository decides
                // which keys it needs.
                DataSet result = TermsAndConditionsRepo.TAndC_Details_Get(objData);

                resp.IsSuccess = true;
                // Newtonsoft writes a DataSet as one JSON object keyed by table name, with each
                // table as an array of row objects. Data receives that text, not the DataSet
                // itself.
                resp.Data = JsonConvert.SerializeObject(result);
            }
            catch (SqlException sqlEx)
            {

                // SQL errors and other exceptions end the same way. The SqlException handler comes
                // first because C# requires the more specific catch to precede Exception.
                resp.ClientMessage = sqlEx.Message;
            }
            catch (Exception ex)
            {
                resp.ClientMessage = ex.Message.ToString();
            }
            // A response is returned in every case, so a failing repository still yields a
            // response carrying the error text.
            return resp;
        }
        /// <summary>
        ///  Save Terms and conditions
        /// </summary>
        [HttpPost]
        public BaseResponse TAndC_Master_Save(Dictionary<string, object> objData)
        {
            BaseResponse resp = new BaseResponse();
            resp.IsSuccess = false;
            try
            {
                // The save, delete and insert-update actions repeat the get pattern exactly; they
                // differ only in which repository method they call.
                DataSet result = TermsAndConditionsRepo.TAndC_Master_Save(objData);

                resp.IsSuccess = true;
                resp.Data = JsonConvert.SerializeObject(result);
            }
            catch (SqlException sqlEx)
            {

                resp.ClientMessage = sqlEx.Message;
            }
            catch (Exception ex)
            {
                resp.ClientMessage = ex.Message.ToString();
            }
            return resp;
        }
        /// <summary>
        /// Delete the terms and conditions
        /// </summary>
        [HttpPost]
        public BaseResponse TAndC_Header_Delete(Dictionary<string, object> objData)
        {
            BaseResponse resp = new BaseResponse();
            resp.IsSuccess = false;
            try
            {
                DataSet result = TermsAndConditionsRepo.TAndC_Header_Delete(objData);

                resp.IsSuccess = true;
                resp.Data = JsonConvert.SerializeObject(result);
            }
            catch (SqlException sqlEx)
            {

                resp.ClientMessage = sqlEx.Message;
            }
            catch (Exception ex)
            {
                resp.ClientMessage = ex.Message.ToString();
            }
            return resp;
        }
        /// <summary>
        /// Terms and condition Header Insert Update
        /// </summary> 
        [HttpPost]
        public BaseResponse TAndC_Header_InsertUpdate(Dictionary<string, object> objData)
        {
            BaseResponse resp = new BaseResponse();
            resp.IsSuccess = false;
            try
            {
                DataSet result = TermsAndConditionsRepo.TAndC_Header_InsertUpdate(objData);

                resp.IsSuccess = true;
                resp.Data = JsonConvert.SerializeObject(result);
            }
            catch (SqlException sqlEx)
            {

                resp.ClientMessage = sqlEx.Message;
            }
            catch (Exception ex)
            {
                resp.ClientMessage = ex.Message.ToString();
            }
            return resp;
        }
        /// <summary>
        /// Get Header Details of terms and conditions
        /// </summary> 
        [HttpPost]
        public BaseResponse TAndC_Header_Get(Dictionary<string, object> objData)
        {
            BaseResponse resp = new BaseResponse();
            resp.IsSuccess = false;
            try
            {
                DataSet result = TermsAndConditionsRepo.TAndC_Header_Get(objData);

                resp.IsSuccess = true;
                resp.Data = JsonConvert.SerializeObject(result);
            }
            catch (SqlException sqlEx)
            {

                resp.ClientMessage = sqlEx.Message;
            }
            catch (Exception ex)
            {
                resp.ClientMessage = ex.Message.ToString();
            }
            return resp;
        }

        /// <summary>
        /// Unlike the other actions, this one binds the body to SPCall rather than to a dictionary
        /// and hands that object to the repository as it is.
        /// </summary>
        [HttpPost]
        public BaseResponse TAndC_Detail_InsertUpdate(SPCall objData)
        {
            BaseResponse resp = new BaseResponse();
            resp.IsSuccess = false;
            try
            {
                DataSet result = TermsAndConditionsRepo.TAndC_Detail_InsertUpdate(objData);

                resp.IsSuccess = true;
                resp.Data = JsonConvert.SerializeObject(result);
            }
            catch (SqlException sqlEx)
            {

                resp.ClientMessage = sqlEx.Message;
            }
            catch (Exception ex)
            {
                resp.ClientMessage = ex.Message.ToString();
            }
            return resp;
        }
    }
}
