// Prints a bearer token made by the program's own JWTHelper with the Jwt settings of src/appsettings.json,
// for trying the API by hand: ReGenerateToken needs a token, and Login ends at the licence check.
// Run from the checkout root: dotnet run tools/token.cs
#:project ../src/HighriseAPI.csproj
using HighriseAPI.Helpers;
using Microsoft.Extensions.Configuration;

var config = new ConfigurationBuilder().AddJsonFile(Path.GetFullPath("src/appsettings.json")).Build();
JwtGlobalSetting.Settings = config.GetSection("Jwt").Get<JwtGlobalSetting>();
Console.WriteLine(JWTHelper.GenerateToken(new() { ["UserId"] = "1" }));
