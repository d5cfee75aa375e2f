/*
 * Reports that save-file retries ran out, with the last caught exception kept as its inner cause.
 */
using System;
using Galsavel.Framework;

namespace MidBoss.Environments
{
    public class RetryCountExceededException : CustomException
    {
        public RetryCountExceededException(Exception e) : base("Save file move retry count exceeded", e)
        {
        }
    }
}
