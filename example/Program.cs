// Uses the library as a service would: masks a JSON payload, checks a credential claim, prints an error payload.
using System.Security.Claims;
using Core.Shared.API;
using Core.Shared.Authorization;
using Core.Shared.Helpers;
using Core.Shared.Logger;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;

// Only cardNumber is in the masked list, so the printed JSON shows a listed property beside
// unlisted ones.
var services = new ServiceCollection();
services.Configure<LoggerSettings>(settings => settings.MaskedPropertyList = ["cardNumber"]);
services.AddScoped<ContentMasker>();
// BuildServiceProvider() does not validate scopes by default, so the scoped masker can be taken
// from the root provider; using disposes it at the end.
using var provider = services.BuildServiceProvider();
var masker = provider.GetRequiredService<ContentMasker>();

Console.WriteLine(masker.MaskSensitiveData("{\"name\":\"John Smith\",\"cardNumber\":\"4111111111111111\",\"amount\":10}"));

// The claim names the payments resource with read and write; the two checks ask for a listed and
// an unlisted permission.
var claims = new[] { new Claim(CredentialClaims.ClaimType, "payments###read,write") };
Console.WriteLine($"payments/write granted: {CredentialClaims.Grants(claims, "payments", "write")}");
Console.WriteLine($"payments/delete granted: {CredentialClaims.Grants(claims, "payments", "delete")}");

Console.WriteLine(JsonConvert.SerializeObject(new ErrorResult("NOT_FOUND", "Payment not found").SetStatusCode(404).SetTraceId("trace-1")));
