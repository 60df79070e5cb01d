/*
 * Holds endpoint text and a public key that is decoded from Base64 on request.
 */
using System;

internal class ClientProfile
{
    public string Endpoints { get; set; }

    public string PublicKey { get; set; }

    internal byte[] GetClientPublicKeyBytes()
    {
        return Convert.FromBase64String(PublicKey);
    }
}
