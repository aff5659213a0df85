/*
 * Produces a Basic authorization header from a user name and password; a later UpdateCredentials
 * call affects every header read after it.
 */
using System;
using System.Text;
using System.Net.Http.Headers;
using OfficeSuite.Protocols.Http.Contracts;

namespace OfficeSuite.Protocols.Http;

public class BasicAuthenticationProvider : IAuthenticationProvider
{
    private byte[] key;

    public BasicAuthenticationProvider(string userName, string password)
    {
        UpdateCredentials(userName, password);
    }

    public void UpdateCredentials(string userName, string password)
    {
        // A colon joins the parts, so "ann" and "pw" become the bytes of "ann:pw".
        this.key = Encoding.ASCII.GetBytes(userName + ":" + password);
    }

    public AuthenticationHeaderValue AuthenticationHeader =>
        new("Basic", Convert.ToBase64String(key));
}
