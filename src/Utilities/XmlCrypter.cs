/*
 * Saves text as AES ciphertext inside a small XML file and reads it back. The writer builds
 * `<root><Header/><Md5/><Content/>[<Picture/>]</root>`, where Md5 is the hash of the ciphertext.
 * The reader checks the header, then the hash, then decrypts. For gallery files, the plaintext
 * carries a "Creator" or "UserCreator" suffix that the reader checks and strips. A round trip
 * needs the same header string, root name, key, iv and gallery flags on both calls.
 */
using System;
using System.Xml;

namespace Common.Utilities
{
    public class XmlCrypter
    {
        /// <summary>
        /// 加密包含XML字符串，并保存到指定文件
        /// </summary>
        /// <param name="xmlString">字符串内容</param>
        /// <param name="fileHeaderString">加密XML头部字符串，用于解密XML验证</param>
        /// <param name="rootElementName">加密后，XML的元素节点</param>
        /// <param name="key">密钥</param>
        /// <param name="iv">向量</param>
        /// <param name="saveFilename">保存的文件名</param>
        /// <param name="picSize">文件大小，不大于0不保存图片</param>
        /// <param name="picBase64">图片文件转换到的Base64编码，null不保存图片</param>
        /// <param name="isGallery">图库文件？</param>
        /// <param name="isUserGallery">用户图库文件</param>
        public static void EncryptXmlStringAndSave(string xmlString, string fileHeaderString, string rootElementName, string key, byte[] iv, string saveFilename, long picSize = -1, string picBase64=null, bool isGallery=false, bool isUserGallery=false)
        {
            string encryptedContent;
            string contentMd5;
            //参数xmlString表示要加密哪一个字符串
            //参数key表示用来加密的密钥
            string str;
            // Gallery files get a type suffix before encryption; for example, "abc" becomes
            // "abcCreator" for a system gallery or "abcUserCreator" for a user gallery.
            if (isGallery)
            {
                string marker = "Creator";
                if (isUserGallery)
                {
                    marker = "UserCreator";
                }
                str = xmlString + marker;
            } else
            {
                str = xmlString;
            }
            // Trim runs after the suffix is added, so leading whitespace is always lost. Trailing
            // whitespace is lost only for non-gallery text, where no suffix protects it.
            encryptedContent = new AesCrypter(key, iv).Encrypt(str.Trim());
            // The hash covers the ciphertext string, not the plaintext, so the reader can detect a
            // changed Content node before trying to decrypt.
            contentMd5 = Md5Crypter.MD5OfStringUTF8(encryptedContent);

            //创造实例化XmlDocument对象
            var doc = new XmlDocument();

            //声明结点，并对结点进行初始化
            var headerXml = "<" + rootElementName + "><Header>" + fileHeaderString + "</Header></" + rootElementName + ">";
            // LoadXml throws if rootElementName is not a valid element name or fileHeaderString
            // does not form well-formed XML content.
            doc.LoadXml(headerXml);

            //创建根结点
            try
            {
                // The indexer returns the root element just created by LoadXml; Md5, Content and
                // Picture are appended after Header in that order.
                XmlNode root = doc[rootElementName];//得到根节点

                var xe1 = doc.CreateElement("Md5");//定义子节点
                xe1.InnerText = contentMd5;//添加节点值
                root.AppendChild(xe1);  //向根结点添加结点值
                
                var xe2 = doc.CreateElement("Content");//定义子节点2
                xe2.InnerText = encryptedContent;//添加节点值
                root.AppendChild(xe2);  //向根结点添加结点值

                // The picture block is written only when both values are given; the default
                // picSize of -1 or a size of 0 skips it.
                if (picSize > 0 && picBase64 != null)
                {
                    var xe3 = doc.CreateElement("Picture");//定义图片节点
                    XmlElement xe4;
                    xe4 = doc.CreateElement("Pic_Size");
                    xe4.InnerText = picSize.ToString(); //添加节点值
                    xe3.AppendChild(xe4);

                    xe4 = doc.CreateElement("Pic_Base64");
                    xe4.InnerText = picBase64; //添加节点值
                    xe3.AppendChild(xe4);

                    root.AppendChild(xe3);  //向根结点添加结点值
                }
            }
            catch (Exception ex)
            {
                // Only the original message, with a suffix appended, reaches the caller.
                throw new Exception(ex.Message + "创建存储根节点发生异常");
            }

            //保存xml文档
            try
            {
                // Save creates or overwrites saveFilename.
                doc.Save(saveFilename);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message + "保存文件发生异常");
            }
        }

        /// <summary>
        /// 从加密的XML文件中取出数据，并解密
        /// </summary>
        /// <param name="filename">XML文件名</param>
        /// <param name="fileHeaderString">加密XML头部字符串，用于解密XML验证</param>
        /// <param name="rootElementName">加密后，XML的元素节点</param>
        /// <param name="key">密钥</param>
        /// <param name="iv">向量</param>
        /// <param name="isGallery">图库文件</param>
        /// <param name="isUserGallery">用户图库文件</param>
        /// <returns>string：真正内容</returns>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string GetDecryptedStringFromXml(string filename, string fileHeaderString, string rootElementName, string key, byte[] iv, bool isGallery = false, bool isUserGallery = false)
        {
            var doc = new XmlDocument();

            string decryptedString;

            string decryptedDataFromXml;
            
            try
            {
                doc.Load(filename);//加载要解密的xml文档
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message + "打开存储设置文件发生异常");
            }


            // The stored header is trimmed before an exact, case-sensitive comparison with
            // fileHeaderString.
            if (!(doc[rootElementName]["Header"].InnerText.Trim().Equals(fileHeaderString)))
            {//如果该xml文件不是规定的加密信息的xml，则报异常
                throw new Exception("解密参数文件校验失败");
            }

            string md5FromXml = doc[rootElementName]["Md5"].InnerText.Trim();//得到XML文档中的MD5值
            string contentFromXml = doc[rootElementName]["Content"].InnerText.Trim();//得到XML文档中的密文信息

            // The hash is recomputed over the same trimmed ciphertext text the writer hashed, so
            // any edit to Content fails here before decryption.
            if (!md5FromXml.Equals(Md5Crypter.MD5OfStringUTF8(contentFromXml)))
            {
                throw new Common.Exceptions.Md5VerifyFailedException("MD5校验失败");
            }

            //开始解密
            decryptedString = new AesCrypter(key, iv).Decrypt(contentFromXml);

            if (!isGallery)
            {
                decryptedDataFromXml = decryptedString;
            }
            else
            {
                // The suffix length depends on the expected type: 11 characters for "UserCreator"
                // and 7 for "Creator". Substring throws if the decrypted text is shorter than
                // that.
                string marker = decryptedString.Substring(decryptedString.Length - (isUserGallery ? "UserCreator" : "Creator").Length);

                //用后缀判断这是系统图库还是用户图库
                if (isUserGallery)
                {
                    if (!marker.Equals("UserCreator"))
                    {
                        throw new Common.Exceptions.GalleryTypeWrongException(Common.Exceptions.GalleryTypeWrongType.User, filename, "");
                    }
                }
                else if (!marker.Equals("Creator") || decryptedString.EndsWith("UserCreator"))
                {
                    throw new Common.Exceptions.GalleryTypeWrongException(Common.Exceptions.GalleryTypeWrongType.System, filename, "");
                }

                // Removes the suffix; for example, "abcCreator" minus 7 characters returns "abc".
                decryptedDataFromXml = decryptedString.Substring(0, decryptedString.Length - marker.Length);
            }

            return decryptedDataFromXml;
        }
    }
}
