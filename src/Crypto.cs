using System;
using System.Text;
using System.Runtime.InteropServices;

namespace DiagAnywhereUtility
{
    class Crypto
    {
        #region WinApi
        class WinApi
        {
            // Algorithm Class (GET_ALG_CLASS)
            const uint ALG_CLASS_HASH = (4 << 13);
            const uint ALG_TYPE_ANY = 0;
            const uint ALG_CLASS_DATA_ENCRYPT = (3 << 13);

            // Algorithm Type (GET_ALG_TYPE)
            const uint ALG_TYPE_STREAM = (4 << 9);
            const uint ALG_TYPE_BLOCK = (3 << 9);

            // Algorithm Sub ID (GET_ALG_SID)
            const uint ALG_SID_DES = 1;
            const uint ALG_SID_RC4 = 1;
            const uint ALG_SID_RC2 = 2;
            const uint ALG_SID_MD5 = 3;

            // Algorithm Classes and Sub IDs
            // Block Cipher Sub IDs
            // DES
            public static readonly uint CALG_DES = (ALG_CLASS_DATA_ENCRYPT | ALG_TYPE_BLOCK | ALG_SID_DES);

            // RC2
            public static readonly uint CALG_RC2 = (ALG_CLASS_DATA_ENCRYPT | ALG_TYPE_BLOCK | ALG_SID_RC2);

            // Stream Cipher Sub IDs
            // RC4
            public static readonly uint CALG_RC4 = (ALG_CLASS_DATA_ENCRYPT | ALG_TYPE_STREAM | ALG_SID_RC4);

            // Hash Sub IDs
            // MD5
            public static readonly uint CALG_MD5 = (ALG_CLASS_HASH | ALG_TYPE_ANY | ALG_SID_MD5);


            // Microsoft Base Cryptographic Provider
            public const string MS_DEF_PROV = "Microsoft Base Cryptographic Provider v1.0";

            // Provider types
            public const UInt32 PROV_RSA_FULL = 1;


            // http://msdn2.microsoft.com/en-us/library/aa379886.aspx
            public const uint CRYPT_VERIFYCONTEXT = 0xF0000000;

            // http://msdn2.microsoft.com/en-us/library/aa380815.aspx
            public const uint CRYPT_EXPORTABLE = 0x00000001;


            const string CryptDll = "advapi32.dll";
            const string KernelDll = "kernel32.dll";

            //http://msdn2.microsoft.com/en-us/library/aa379886.aspx
            //http://www.pinvoke.net/default.aspx/advapi32.CryptAcquireContext
            [DllImport(CryptDll)]
            public static extern bool CryptAcquireContext(ref IntPtr phProv, String pszContainer, String pszProvider, uint dwProvType, uint dwFlags);

            //http://msdn2.microsoft.com/en-us/library/aa379886.aspx
            //http://www.pinvoke.net/default.aspx/advapi32.CryptReleaseContext
            [DllImport(CryptDll)]
            public static extern bool CryptReleaseContext(IntPtr hProv, UInt32 dwFlags);


            //http://msdn2.microsoft.com/en-us/library/aa379916.aspx
            //http://www.pinvoke.net/default.aspx/advapi32.CryptDeriveKey
            [DllImport(CryptDll)]
            public static extern bool CryptDeriveKey(IntPtr hProv, uint Algid, IntPtr hBaseData, uint dwFlags, ref IntPtr phKey);

            //http://msdn2.microsoft.com/en-us/library/aa380227.aspx
            //http://www.pinvoke.net/default.aspx/advapi32.CryptCreateHash
            [DllImport(CryptDll)]
            public static extern bool CryptCreateHash(IntPtr hProv, uint Algid, IntPtr hKey, uint dwFlags, ref IntPtr phHash);


            //http://msdn2.microsoft.com/en-us/library/aa380212.aspx
            //http://www.pinvoke.net/default.aspx/advapi32.CryptHashData
            [DllImport(CryptDll)]
            public static extern bool CryptHashData(IntPtr hHash, byte[] pbData, uint dwDataLen, uint dwFlags );


            //http://msdn2.microsoft.com/en-us/library/aa379931(VS.85).aspx
            //http://www.pinvoke.net/default.aspx/advapi32.CryptEncrypt
            [DllImport(CryptDll)]
            public static extern bool CryptEncrypt(IntPtr hKey, IntPtr hHash, bool Final, uint dwFlags, byte[] pbData, ref uint pdwDataLen, uint dwBufLen);


            //http://msdn2.microsoft.com/en-us/library/aa380256.aspx
            //http://www.pinvoke.net/default.aspx/advapi32.CryptDecrypt
            [DllImport(CryptDll)]
            public static extern bool CryptDecrypt(IntPtr hKey, IntPtr hHash, bool Final, uint dwFlags, byte[] pbData, ref uint pdwDataLen);

            //http://msdn2.microsoft.com/en-us/library/aa380225.aspx
            //http://www.pinvoke.net/default.aspx/advapi32.CryptDestroyHash
            [DllImport(CryptDll)]
            public static extern bool CryptDestroyHash(IntPtr hHash);

            //http://msdn2.microsoft.com/en-us/library/aa379918.aspx
            //http://www.pinvoke.net/default.aspx/advapi32.CryptDestroyKey
            [DllImport(CryptDll)]
            public static extern bool CryptDestroyKey(IntPtr hKey);

            // http://msdn2.microsoft.com/en-us/library/ms679360.aspx
            //http://www.pinvoke.net/default.aspx/kernel32/GetLastError.html
            [DllImport(KernelDll)]
            public static extern uint GetLastError();


            // http://msdn2.microsoft.com/en-us/library/ms679351(VS.85).aspx
            //http://www.pinvoke.net/default.aspx/kernel32/FormatMessage.html
            [DllImport(KernelDll)]
            public static extern uint FormatMessage(uint dwFlags, string lpSource, uint dwMessageId, uint dwLanguageId, StringBuilder lpBuffer, uint nSize, string[] Arguments);
            public const uint FORMAT_MESSAGE_FROM_SYSTEM = 0x00001000;
        }
        #endregion

        private Crypto()
        {
        }

        /// <summary>
        /// Encrypts data with a passphrase.
        /// </summary>
        /// <param name="passphrase">Passphrase used to encrypt the data.</param>
        /// <param name="data">The data to encrypt.</param>
        /// <returns>Encrypted data.</returns>
        public static byte[] Encrypt(string passphrase, byte[] data)
        {
            byte[] returnVal = null;
            IntPtr hCryptProv = IntPtr.Zero;
            IntPtr hKey = IntPtr.Zero;
            try
            {
                // Acquire a cryptographic provider context handle.
                if (!WinApi.CryptAcquireContext(ref hCryptProv, null, WinApi.MS_DEF_PROV, WinApi.PROV_RSA_FULL, WinApi.CRYPT_VERIFYCONTEXT))
                {
                    // It failed so raise an error.
                    Failed("CryptAcquireContext");
                }
                //Create key from passphrase
                hKey = GetCryptoKey(hCryptProv, passphrase);

                // Encrypt the Data.

                // This block determines the size of the buffer needed to hold the data.
                uint dataLength = (uint)data.Length;
                uint bufferSize = (uint)data.Length;
                if (!WinApi.CryptEncrypt(hKey, IntPtr.Zero, true, 0, null, ref dataLength, bufferSize))
                {
                    // It failed to determine the size so raise an error.
                    Failed("CryptEncrypt");
                }

                // This block actually encrypts the data.
                returnVal = new byte[(int)dataLength];
                Buffer.BlockCopy(data, 0, returnVal, 0, data.Length);

                dataLength = (uint)data.Length;
                bufferSize = (uint)returnVal.Length;

                if (!WinApi.CryptEncrypt(hKey, IntPtr.Zero, true, 0, returnVal, ref dataLength, bufferSize))
                {
                    // It failed so raise an error.
                    Failed("CryptEncrypt");
                }
            }
            finally
            {
                // Destroy session key.
                if (hKey != IntPtr.Zero)
                {
                    WinApi.CryptDestroyKey(hKey);
                }
                // Release provider handle.
                if (hCryptProv != IntPtr.Zero)
                {
                    WinApi.CryptReleaseContext(hCryptProv, 0);
                }

            }
            return returnVal;
        }
        /// <summary>
        /// Decrypts data with a passphrase.
        /// </summary>
        /// <param name="passphrase">Passphrase used to decrypt the data.</param>
        /// <param name="data">The data to decrypt.</param>
        /// <returns>Decrypted data.</returns>
        public static byte[] Decrypt(string passphrase, byte[] data)
        {
            byte[] clone = data.Clone() as byte[];
            byte[] returnVal = null;
            IntPtr hCryptProv = IntPtr.Zero;
            IntPtr hKey = IntPtr.Zero;

            try
            {
                // Acquire a cryptographic provider context handle.
                if (!WinApi.CryptAcquireContext(ref hCryptProv, null, WinApi.MS_DEF_PROV, WinApi.PROV_RSA_FULL, WinApi.CRYPT_VERIFYCONTEXT))
                {
                    // It failed so raise an error.
                    Failed("CryptAcquireContext");
                }
                //Create key from passphrase
                hKey = GetCryptoKey(hCryptProv, passphrase);

                //Decrypt
                uint bufferSize = (uint)clone.Length;
                if (!WinApi.CryptDecrypt(hKey, IntPtr.Zero, true, 0, clone, ref bufferSize))
                {
                    // It failed so raise an error.
                    Failed("CryptDecrypt");
                }
                returnVal = new byte[(int)bufferSize];
                Buffer.BlockCopy(clone, 0, returnVal, 0, (int)bufferSize);
            }
            finally
            {
                // Destroy session key.
                if (hKey != IntPtr.Zero)
                {
                    WinApi.CryptDestroyKey(hKey);
                }
                // Release provider handle.
                if (hCryptProv != IntPtr.Zero)
                {
                    WinApi.CryptReleaseContext(hCryptProv, 0);
                }

            }
            return returnVal;
        }
        /// <summary>
        /// Create hash key from passphrase.
        /// </summary>
        /// <param name="hProv">Provider handle.</param>
        /// <param name="passphrase">Passphrase used to encrypt the data.</param>
        /// <returns>Key handle.</returns>
        private static IntPtr GetCryptoKey(IntPtr hProv, string passphrase)
        {
            IntPtr hHash = IntPtr.Zero;
            IntPtr phKey = IntPtr.Zero;

            try
            {
                //create hash for password
                if (!WinApi.CryptCreateHash(hProv, WinApi.CALG_MD5, IntPtr.Zero, 0, ref hHash))
                {
                    // It failed to create.
                    Failed("CryptCreateHash");
                }

                //hashes the password
                byte[] key = System.Text.Encoding.ASCII.GetBytes(passphrase);
                if (!WinApi.CryptHashData(hHash, key, (uint)key.Length, 0))
                {
                    // It failed to create.
                    Failed("CryptHashData");
                }

                //creates the key, based on the previous password hash
                if (!WinApi.CryptDeriveKey(hProv, WinApi.CALG_RC2, hHash, 1, ref phKey))
                {
                    // It failed to create.
                    Failed("CryptDeriveKey");
                }
            }
            finally
            {
                if (hHash != IntPtr.Zero)
                {
                    WinApi.CryptDestroyHash(hHash);
                }
            }
            return phKey;

        }
        /// <summary>
        /// Handles a failed crypt command by raising an error.
        /// </summary>
        /// <param name="command">What method failed.</param>
        private static void Failed(string command)
        {
            uint last = WinApi.GetLastError();
            StringBuilder sb = new StringBuilder(500);
            try
            {
                WinApi.FormatMessage(WinApi.FORMAT_MESSAGE_FROM_SYSTEM, null, last, 0, sb, 500, null);
            }
            catch
            {
                sb.Append("N/A.");
            }
            throw new SystemException(string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0} failed.\r\nLast error - 0x{1:x}.\r\nError message - {2}", command, last, sb.ToString()));
        }
        
        // The alphabet to be used during generation.
        static string m_szCode = @"CW2F9EJK3IGLX4HDVYZ01AT7O8MPU5NB6QRS";
        // The pass phrase to de use for authentication.
        static string m_szPhrase = "PASSPHRASE_PLACEHOLDER";

        /// <summary>
        /// Generates a serial key from the current date and a serial number.
        /// </summary>
        /// <param name="i_iSerial">Customer serial number</param>
        /// <param name="o_szKey">An validated 16-character key</param>
        /// <returns>True if success, otherwise return false</returns>
        public static bool GenKey(Int32 i_iSerial, out string o_szKey)
        {
            DateTime now = DateTime.Now;
            o_szKey = "";

            //Check the value of serial
            if (i_iSerial <= 0)
            {
                i_iSerial = 1;
            }
            else if (i_iSerial > 200)
            {
                i_iSerial = 200;
            }

            //Covert every data to its own alphabet
            byte[] data = new byte[] { 
                Convert.ToByte(now.Year - 2000), 
                Convert.ToByte(now.Month), 
                Convert.ToByte(now.Day), 
                Convert.ToByte(i_iSerial), 
            };
            byte[] data2 = Crypto.Encrypt(m_szPhrase, data);
            if (data2.Length == 8)
            {
                for (int i = 0; i < 8; i++)
                {
                    o_szKey = o_szKey + m_szCode[data2[i] / 36] + m_szCode[data2[i] % 36];
               }
                return true;
            }
            return false;
        }
        /// <summary>
        /// Validate the serial key
        /// </summary>
        /// <param name="i_szKey">A 16-character key</param>
        /// <param name="o_byData">If the key is valid, the data will be returned</param>
        /// <returns>True if the key is valid, otherwise false</returns>
        public static bool IsValidKey(string i_szKey, out byte[] o_byData)
        {
            //cast 16 chars in i_szkey to byte
            byte[] key = new byte[8];
            int tmp;
            o_byData = null;
            if (i_szKey.Length == 16)
            {
                for (int t = 0; t < 8; t++)
                {
                    tmp = m_szCode.IndexOf(i_szKey[t * 2]);
                    int tmp2 = m_szCode.IndexOf(i_szKey[t * 2 + 1]);
                    if (tmp >= 0 && tmp2 >= 0)
                    {
                        int tmp3 = tmp * 36 + tmp2;
                        if (tmp3 < 256)
                        {
                            key[t] = Convert.ToByte(tmp3);
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                try
                {
                    o_byData = Crypto.Decrypt(m_szPhrase, key);
                    return true;
                }
                catch
                {
                }
            }
           return false;
        }
    }
}
