internal partial class Module1
{
    /// <summary>
    /// Returns null if allocating the key or attaching the RSA key fails; otherwise the caller owns
    /// the result and frees it with EVP_PKEY_free.
    /// </summary>
    internal static unsafe evp_pkey_st* CreateRsaKey(CertificateHandler* handler)
    {
        evp_pkey_st* key = EVP_PKEY_new();
        if (key == null)
        {
            return null;
        }

        // 2048-bit RSA key, public exponent 65537
        rsa_st* rsa = RSA_generate_key(2048, 65537u, null, null);
        // On success the key takes ownership of rsa, so freeing the key also frees the RSA key.
        if (EVP_PKEY_assign(key, 6 /* EVP_PKEY_RSA */, rsa) == 0)
        {
            EVP_PKEY_free(key);
            return null;
        }
        return key;
    }

    internal static unsafe ssl_ctx_st* CreateServerContext(CertificateHandler* handler)
    {
        // This method negotiates the highest protocol version both sides support; the options call
        // below leaves only TLS versions.
        ssl_method_st* method = SSLv23_server_method();
        ssl_ctx_st* context = SSL_CTX_new(method);

        // SSL_CTRL_OPTIONS with SSL_OP_NO_SSLv2 | SSL_OP_NO_SSLv3
        SSL_CTX_ctrl(context, 32, 0x01000000 | 0x02000000, null);
        return context;
    }
}
