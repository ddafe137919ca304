// dotnet run --project 007_Valtedor/example -- <server url> <email> <password>
using System;
using System.Security.Cryptography;
using System.Text;

Valtedor.ValtedorInit init = new Valtedor.ValtedorInit();
init.setClientID("example");
init.setClientVersion("1.0");
init.setServerUrl(args[0]);

ValtedorWebApiRequest.user user = new ValtedorWebApiRequest.user();
user.email = args[1];
// Lowercase hex MD5 of the password, 32 characters; Encoding.ASCII turns any non-ASCII character
// into '?' before hashing.
user.password = Convert.ToHexString(MD5.HashData(Encoding.ASCII.GetBytes(args[2]))).ToLowerInvariant();
Valtedor.LoginResponse login = new Valtedor.ValtedorAuthentication().doLogin(user, new ValtedorWebApiRequest.device());
Console.WriteLine("login: " + login.getStatusCode() + " " + login.getStatus());

Valtedor.ListAllProfilesResponse profiles = new Valtedor.ValtedorUser().listAllProfiles();
// A null profile list prints nothing instead of throwing.
foreach (ValtedorWebApiResponse.profilesProfile profile in profiles.profileslist ?? new ValtedorWebApiResponse.profilesProfile[0])
    Console.WriteLine(profile.id + " " + profile.name);
