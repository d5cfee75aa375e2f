using System;
using Galsavel.Framework;

namespace MidBoss.Environments
{
	/// <summary>
	/// Both constructors only forward to CustomException; the second keeps the underlying exception
	/// as its inner exception so the original cause is not lost.
	/// </summary>
	public class SaveCorruptionException : CustomException
	{
        /// <summary>
        /// Initializes a new instance of the <see cref="MidBoss.Environments.SaveCorruptionException"/> class.
        /// </summary>
        /// <param name="message">Message.</param>
		public SaveCorruptionException(string message) : base(message)
		{
		}

        /// <summary>
        /// Initializes a new instance of the <see cref="MidBoss.Environments.SaveCorruptionException"/> class.
        /// </summary>
        /// <param name="message">Message.</param>
        /// <param name="innerException">Inner exception.</param>
		public SaveCorruptionException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}
}
