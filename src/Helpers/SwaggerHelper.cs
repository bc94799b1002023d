/*
 * Registers Swagger document generation with one v1 document and a bearer-token scheme, so the
 * Swagger UI can send an Authorization header with every call.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.OpenApi.Models;

namespace HighriseAPI.Helpers
{
    public class SwaggerHelper
    {
        public static void ConfigureService(IServiceCollection service)
        {
            service.AddSwaggerGen(c =>
            {
                c.SwaggerDoc("v1", new OpenApiInfo { Title = "WebAPIv7", Version = "v1" });
                // The scheme is modelled as an ApiKey in the header named Authorization, so the UI
                // sends the typed text as entered and the user must include the "Bearer " prefix.
                c.AddSecurityDefinition("Bearer", new OpenApiSecurityScheme()
                {
                    Description = @"JWT Authorization header using the Bearer scheme. 
                         \r\n\r\n Enter 'Bearer'[space] and then your token in the
                         text input below.\r\n\r\nExample: ""Bearer 12345abcdef""",
                    Name = "Authorization",
                    In = ParameterLocation.Header,
                    Type = SecuritySchemeType.ApiKey,
                    Scheme = "Bearer"
                });
                c.AddSecurityRequirement(new OpenApiSecurityRequirement
                {
                    {

                        new OpenApiSecurityScheme
                        {
                            // The Id must match the "Bearer" name given to AddSecurityDefinition,
                            // or the requirement points at no scheme. The empty list after it
                            // means no scopes are required.
                            Reference = new OpenApiReference
                            {
                                Type = ReferenceType.SecurityScheme,
                                Id = "Bearer"
                            },
                            Scheme = "oauth2",
                            Name = "Bearer",
                            In = ParameterLocation.Header,
                        },
                        new List<string>()
                    }
                });
            });
        }
    }
}
