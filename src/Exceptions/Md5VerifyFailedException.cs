/*
 * Exception carrying only a message about a failed MD5 check.
 */
using System;

namespace Common.Exceptions {
    public class Md5VerifyFailedException : Exception{
        public Md5VerifyFailedException(string message) : base(message) {
        }
    }
}
