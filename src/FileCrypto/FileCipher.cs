/*
 * Encrypts a string with Rijndael in CBC mode with PKCS7 padding, writes it to a Shift-JIS text
 * file, and reads such a file back into the plain string. EncryptToFile uses RandomString to build
 * a 256-character key string, a 240-character filler string and a 16-character IV string, then
 * writes key, Base64 ciphertext, filler and IV as one text. DecryptFile cuts that text apart at
 * fixed lengths. Both methods derive the 128-bit key the same way, so lengths and encodings must
 * stay in step between them.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace FileCrypto
{
    internal class FileCipher
    {
        /// <summary>
        /// 加密 
        /// </summary>
        /// <param name="出力">出力文字列</param>
        /// <param name="入力ファイル">書き出すファイルのパス</param>
        public void EncryptToFile(string 出力, string 入力ファイル)
        {
            //RijndaelManagedオブジェクトを作成
            RijndaelManaged rijndael = new RijndaelManaged();
            rijndael.Mode = System.Security.Cryptography.CipherMode.CBC;
            rijndael.Padding = PaddingMode.PKCS7;
            rijndael.KeySize = 128;
            rijndael.BlockSize = 128;

            //キーを作成
            string key = RandomString(256);
            //キーを後でビルドする目印
            string key_tag = RandomString(240);
            //文字列をUTF8に変換してデータを作成
            byte[] bKey = System.Text.Encoding.UTF8.GetBytes(key);
            // RandomString yields only ASCII characters, so the 256-character key gives 256 UTF-8
            // bytes. Only the first 16 are copied, so only the first 16 characters of the key
            // string decide the key.
            byte[] bKey128 = new byte[16];
            int len = bKey.Length;
            if (len > bKey128.Length)
            {
                len = bKey128.Length;
            }
            System.Array.Copy(bKey, bKey128, len);
            rijndael.Key = bKey128;

            //IVを作成
            string iv = RandomString(16);
            //文字列をUTF8に変換してデータを作成
            byte[] bIV = Encoding.UTF8.GetBytes(iv);
            // Sixteen ASCII characters encode to exactly 16 bytes, which matches the 128-bit block
            // size the IV must have.
            rijndael.IV = bIV;

            //暗号化オブジェクトの作成
            ICryptoTransform encryptor = rijndael.CreateEncryptor();
            //入力データを文字列からbyteの配列に変換する
            byte[] bin = Encoding.UTF8.GetBytes(出力);
            //暗号化する
            byte[] encrypted = encryptor.TransformFinalBlock(bin, 0, bin.Length);
            //ファイル作成
            using (StreamWriter sw = new StreamWriter(入力ファイル, false, Encoding.GetEncoding(@"shift_jis")))
            {
                // The written layout is 256 key characters, the Base64 ciphertext, 240 filler
                // characters and 16 IV characters, so the tail after the ciphertext is always 256
                // characters long. DecryptFile relies on these exact lengths. Every character is
                // ASCII, so Shift-JIS writes each one unchanged.
                sw.Write(key + Convert.ToBase64String(encrypted) + key_tag + iv);
            }
        }
        
        
        private string RandomString(int length)
        {
            char[] diff = { 'C', 'X', 'B', 'd', 'D', '0', 'E', 'P', 'F', '1', 'M', 'G', 'H', 'I', 'h', 'J', 'A', 'L', '4', 'Q', 'R', 'N', 'Z', 'T', 'V', '3', 'U', 'Y', 'S', '2', 'r', 'a', 'b', 'k', '5', 'c', 'e', 'f', 'K', 'q', '7', 'v', 'y', '6', 'i', 'j', 'w', 'l', 'm', '9', 'n', 's', 't', 'u', 'z', 'x', 'p', 'g', '8', 'W' };
            System.Text.StringBuilder return_str = new System.Text.StringBuilder();
            using (RandomNumberGenerator ran_str = RandomNumberGenerator.Create())
            {
                byte[] buffer = new byte[4];
                for (int i = 0; i < length; i++)
                {
                    ran_str.GetBytes(buffer);
                    // Each character comes from four random bytes read as an unsigned integer and
                    // taken modulo the table length of 60, which selects one table entry.
                    return_str.Append(diff[BitConverter.ToUInt32(buffer, 0) % (uint)diff.Length]);
                }
            }
            return return_str.ToString();
        }
        
        
        /// <summary>
        /// 復号化 
        /// </summary>
        /// <param name="入力ファイル">読み込むファイルのパス</param>
        /// <returns>文字列</returns>
        public string DecryptFile(string 入力ファイル)
        {
            string 出力 = "";
            using (StreamReader sr = new StreamReader(入力ファイル, Encoding.GetEncoding(@"shift_jis")))
            {
                出力 = sr.ReadToEnd();
            }

            //RijndaelManagedオブジェクトを作成
            RijndaelManaged rijndael = new RijndaelManaged();
            rijndael.Mode = System.Security.Cryptography.CipherMode.CBC;
            rijndael.Padding = PaddingMode.PKCS7;
            rijndael.KeySize = 128;
            rijndael.BlockSize = 128;
            try
            {
                //暗号化を解くのでキーの位置から文字列を取得
                byte[] bin = Convert.FromBase64String(出力.Substring(256, 出力.Length - 512));
                //文字列をUTF8に変換してキーのデータを作成
                byte[] bKey = Encoding.UTF8.GetBytes(出力.Substring(0, 256));
                // The key is derived exactly as in EncryptToFile: the first 16 UTF-8 bytes of the
                // 256-character prefix.
                byte[] bKey128 = new byte[16];
                int len = bKey.Length;
                if (len > bKey128.Length)
                {
                    len = bKey128.Length;
                }
                System.Array.Copy(bKey, bKey128, len);
                rijndael.Key = bKey128;
                //文字列をUTF8に変換してIVのデータを作成
                byte[] bIV = Encoding.UTF8.GetBytes(出力.Substring(出力.Length - 16, 16));
                rijndael.IV = bIV;
                //復号オブジェクトの作成
                ICryptoTransform decryptor = rijndael.CreateDecryptor();
                //復号する 
                byte[] decrypted = decryptor.TransformFinalBlock(bin, 0, bin.Length);
                //byteの配列を文字列に変換して表示する
                出力 = Encoding.UTF8.GetString(decrypted);
            }
            catch (Exception Ex)
            {
                // On any failure, such as a file shorter than 512 characters, invalid Base64 or
                // bad padding, the exception is printed and the raw file text is returned instead
                // of plaintext. This happens because the assignment of the decrypted text is the
                // last step in the try block.
                Console.WriteLine(Ex);
            }
            return 出力;
        }
    }
}
