using System;
using System.IO;
using System.Text;
using System.Net.Sockets;
using System.Security.Cryptography;

namespace weldeRel.Cryptography
{
    public class CryptoNet
    {
        private static byte[] Key = new byte[16] { 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08, 0x09, 0x0A, 0x0B, 0x0C, 0x0D, 0x0E, 0x0F, 0x10 };
        private static byte[] IV = new byte[16] { 0xA2, 0x67, 0xD1, 0x94, 0x12, 0xAA, 0x9B, 0xC4, 0x63, 0x91, 0x60, 0xFF, 0xF8, 0x15, 0x08, 0xD5 };

        public static String CryptoRecv(NetworkStream strm)
        {
            using (MemoryStream memStrm = new MemoryStream())
            {
                TripleDESCryptoServiceProvider DES = new TripleDESCryptoServiceProvider();
                using (CryptoStream crStrm = new CryptoStream(memStrm, DES.CreateDecryptor(Key, IV), CryptoStreamMode.Write))
                {
                    Byte[] t = new Byte[4];
                    int cnt = strm.Read(t, 0, 4);
                    Int32 siz = BitConverter.ToInt32(t, 0);
                    t = new Byte[siz];
                    int l = 0;
                    while (siz > 0)
                    {
                        cnt = strm.Read(t, l, siz);
                        crStrm.Write(t, l, cnt);
                        l += cnt;
                        siz -= cnt;
                    }
                    crStrm.FlushFinalBlock();
                    Byte[] DecryptedMsg = memStrm.ToArray();
                    crStrm.Close();
                    memStrm.Close();
                    return Encoding.UTF8.GetString(DecryptedMsg);
                }
            }
        }
        public static void CryptoSend(NetworkStream strm, String data)
        {
            MemoryStream memStrm = new MemoryStream();
            TripleDESCryptoServiceProvider DES = new TripleDESCryptoServiceProvider();
            CryptoStream crStrm = new CryptoStream(memStrm, DES.CreateEncryptor(Key, IV), CryptoStreamMode.Write);

            Byte[] bytes = Encoding.UTF8.GetBytes(data);
            crStrm.Write(bytes, 0, bytes.Length);
            crStrm.FlushFinalBlock();

            Byte[] encryptedMsg = memStrm.ToArray();
            int siz = encryptedMsg.Length;
            Byte[] t = BitConverter.GetBytes(siz);
            strm.Write(t, 0, 4);
            strm.Write(encryptedMsg, 0, siz);
            strm.Flush();

            crStrm.Close();
            memStrm.Close();
        }
    }
}
