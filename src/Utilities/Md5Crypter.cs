/*
 * Computes MD5 digests of text or of a file's contents and returns each as an uppercase
 * hexadecimal string. Text is first turned into bytes with a caller-chosen encoding, given by name
 * or by code page, so the same text can hash differently under different encodings. Each method
 * builds its own hasher and formats the 16-byte digest the same way, so results from different
 * methods can be compared as strings.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
 
namespace Common.Utilities
{
        public class Md5Crypter
        {
                /// <summary>
                /// Passes the fixed name "UTF-8" to the name-based overload, so the result equals
                /// MD5OfString(str, "UTF-8").
                /// </summary>
                public static string MD5OfStringUTF8(string str)
                {
                        return MD5OfString(str, "UTF-8");
                }
 
                public static string MD5OfString(string str,string encodingName)
                {
                        try
                        {
                                // Encoding.GetEncoding throws for a name it does not know, and the
                                // catch below passes that exception on to the caller instead of
                                // returning a value.
                                Encoding encoding=Encoding.GetEncoding(encodingName);
                                // The digest covers these bytes rather than the characters, so
                                // non-ASCII text gives different hashes under UTF-8 and under a
                                // legacy code page.
                                byte[] inputBytes=encoding.GetBytes(str);
 
                                //MD5的计算是以字节为单位的
                                MD5 md5=new MD5CryptoServiceProvider();
                                byte[] outputBytes=md5.ComputeHash(inputBytes);
 
                                string outString="";//申请一个string来储存转化好的字符串
                                for(int i=0;i<outputBytes.Length;i++)
                                {
                                        string hex=outputBytes[i].ToString("X");//X表示以十六进制形式转化
       
                                        // Format "X" drops leading zeros, so byte 0x0A becomes "A"
                                        // and padding turns it into "0A". This keeps every byte at
                                        // two characters and the whole digest at 32 characters.
                                        if(hex.Length<2)
                                                hex="0"+hex;
                                        outString+=hex;           
                                }//逐字节变为16进制字符
                                return outString;
                        }
                        catch(Exception ex)
                        {
                                throw ex;
                        }
                 
                }
 
                public static string MD5OfFile(string filename)
                {
                        // A missing file throws out of this method, since it has no catch. The
                        // using block closes the stream on both return and throw.
                        using(FileStream fs=new FileStream(filename,FileMode.Open,FileAccess.Read))
                        {
                                byte[] fileByte;//申请一个与文件大小相同的byte数组，存储文件内容
                                BinaryReader br=new BinaryReader(fs);
                                // The whole file is held in memory at once, in an array sized by
                                // the stream's length.
                                fileByte=new byte[fs.Length];//读文件，转化为byte流
                                br.Read(fileByte,0,(int)fs.Length);//read(1,2,3) 1要存储的数组，2数组下标起始值零， 3读取长度
 
                                //MD5的计算是以字节为单位的
                                MD5 md5=new MD5CryptoServiceProvider();
                                byte[] outputBytes=md5.ComputeHash(fileByte);
 
                                string outString="";//申请一个string来储存转化好的字符串
                                for(int i=0;i<outputBytes.Length;i++)
                                {
                                        string hex=outputBytes[i].ToString("X");//X表示以十六进制形式转化
       
                                        // The padding matches the string overloads, so a file and
                                        // a string with identical bytes produce identical digest
                                        // strings.
                                        if(hex.Length<2)
                                                hex="0"+hex;
                                   outString+=hex;   
                                }//逐字节变为16进制字符
                                return outString;
                        }
                }
 
                /// <summary>
                /// Works like the name-based overload, but chooses the encoding by code page
                /// number, for example 65001 for UTF-8.
                /// </summary>
                public static string MD5OfString(string str,int encodingCodepage)
                {
                        try
                        {
                                Encoding encoding=Encoding.GetEncoding(encodingCodepage);
                                byte[] inputBytes=encoding.GetBytes(str);
 
                                //MD5的计算是以字节为单位的
                                MD5 md5=new MD5CryptoServiceProvider();
                                byte[] outputBytes=md5.ComputeHash(inputBytes);
 
                                string outString="";//申请一个string来储存转化好的字符串
                                for(int i=0;i<outputBytes.Length;i++)
                                {
                                        string hex=outputBytes[i].ToString("X");//X表示以十六进制形式转化
       
                                        if(hex.Length<2)
                                                hex="0"+hex;
                                        outString+=hex;           
                                }//逐字节变为16进制字符
                                return outString;
                        }
                        catch(Exception ex)
                        {
                                throw ex;
                        }
                 
                }
        }
}
