using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Generar_XML_de_Nomina.Clases
{
    /// <summary>
    /// Descifra las cadenas de licencia: texto base64 de sal (16 bytes) + vector IV (16 bytes) + datos
    /// cifrados con AES-256 en modo CBC (relleno PKCS7); la llave se deriva de la frase con
    /// Rfc2898DeriveBytes (PBKDF2, 1000 iteraciones) y la sal. El resultado es texto UTF-8.
    /// </summary>
    public static class ClsStringCipher
    {
        private const int TamañoSal = 16;
        private const int TamañoIV = 16;
        private const int TamañoLlave = 32;
        private const int Iteraciones = 1000;

        /// <summary>
        /// Un texto que no es una cadena cifrada así lanza una excepción (FormatException o CryptographicException).
        /// </summary>
        public static string Decrypt(string cipherText, string passPhrase)
        {
            byte[] datos = Convert.FromBase64String(cipherText);
            if (datos.Length < TamañoSal + TamañoIV + 16)
            {
                throw new CryptographicException("El texto no es una cadena cifrada válida.");
            }

            byte[] sal = new byte[TamañoSal];
            byte[] iv = new byte[TamañoIV];
            Buffer.BlockCopy(datos, 0, sal, 0, TamañoSal);
            Buffer.BlockCopy(datos, TamañoSal, iv, 0, TamañoIV);

            using (Rfc2898DeriveBytes derivador = new Rfc2898DeriveBytes(passPhrase, sal, Iteraciones))
            using (Aes aes = Aes.Create())
            {
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;
                aes.Key = derivador.GetBytes(TamañoLlave);
                aes.IV = iv;

                using (ICryptoTransform descifrador = aes.CreateDecryptor())
                using (MemoryStream entrada = new MemoryStream(datos, TamañoSal + TamañoIV, datos.Length - TamañoSal - TamañoIV))
                using (CryptoStream cripto = new CryptoStream(entrada, descifrador, CryptoStreamMode.Read))
                using (StreamReader lector = new StreamReader(cripto, new UTF8Encoding(false, true)))
                {
                    return lector.ReadToEnd();
                }
            }
        }
    }
}
