/*
 * Frames byte payloads for peers whose version is 1 or higher. The output is one flag byte, 1 for
 * GZip-compressed or 0 for raw, followed by the data; older versions get the bytes unchanged.
 * Encode compresses only payloads longer than MinimumSize, at CompressionLevel. When
 * TrackCompression is set, it adds to static counters and warnings that ReportCompression later
 * formats. Decode reads the flag and then either inflates the rest or strips the flag.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using ICSharpCode.SharpZipLib.GZip;
using Galsavel.Framework;

namespace Galsavel.Framework.IO
{
	public static class BinEncoder {
		public const int MinimumSize = 256;
		
		/// <summary>
		/// Each Encode call reads these, so changing them affects later calls only.
		/// </summary>
		public static volatile int CompressionLevel = 1;
		public static volatile bool TrackCompression = false;
		
		static int compressedCount = 0;
		static long uncompressedBytes = 0;
		static long compressedBytes = 0;
		
		static int rawCount = 0;
		static long rawBytes = 0;
		
		static List<string> warnings = new List<string>();
		
	    public static byte[] Encode(byte[] data, int clientVersion) {
			if(clientVersion >= 1) {
				using(MemoryStream ms = new MemoryStream()) {
					// A 256-byte payload is sent raw behind a 0 flag; one of 257 bytes is
					// compressed.
					if(data.Length > MinimumSize) {
						ms.WriteByte(1);
						
						using(GZipOutputStream gzipStream = new GZipOutputStream(ms)) {
							gzipStream.SetLevel(CompressionLevel);
							
							gzipStream.Write(data, 0, data.Length);
							gzipStream.Finish();
							
							if(TrackCompression) {
								compressedCount++;
								compressedBytes += gzipStream.Length;
								uncompressedBytes += data.Length;
							}
						}
					}
					else {
						ms.WriteByte(0);
						ms.Write(data, 0, data.Length);
						
						if(TrackCompression) {
							rawCount++;
							rawBytes += data.Length;
						}
					}
					
					byte[] bytes = ms.ToArray();
					
					// Warns when the framed output minus its flag byte is larger than the input;
					// for example, 300 bytes that compress to 310 give 311 bytes, and 310 > 300.
					if(TrackCompression && bytes.Length-1 > data.Length) {
						warnings.Add(string.Format("Compressed data of length {0} to larger size {1}.", data.Length.ToString("N0", CultureInfo.InvariantCulture), bytes.Length.ToString("N0", CultureInfo.InvariantCulture)));
					}
								 
					return bytes;
				}
			}
			else {
				return data;
			}
	    }
	    
	    public static byte[] Decode(byte[] data, int clientVersion) {
			// An empty array comes back empty before any flag byte is read, whatever the version.
			if(data.Length == 0) {
				return new byte[0];
			}

			if(clientVersion >= 1) {
				using(MemoryStream msRead = new MemoryStream(data)) {
					// Any nonzero flag counts as compressed, not just 1.
					bool compressed = msRead.ReadByte() != 0;
					
					if(compressed) {
						using(GZipInputStream gzipStream = new GZipInputStream(msRead)) {
							using(MemoryStream msWrite = new MemoryStream(4096)) {
					            byte[] wBuffer = new byte[4096];
					            int read;
					            while((read = gzipStream.Read(wBuffer, 0, 4096)) > 0) {
					                msWrite.Write(wBuffer, 0, read);
					            }
					            
					            // ToArray still returns the contents of a closed MemoryStream.
					            msWrite.Close();

					            return msWrite.ToArray();
							}
						}
					}
					else {
						// The raw payload is everything after the single flag byte.
						byte[] uncompressed = new byte[data.Length-1];
						msRead.Read(uncompressed, 0, uncompressed.Length);
						return uncompressed;
					}
				}				
			}
			else {
				return data;
			}
		}

		/// <summary>
		/// Formats a byte count and switches units only above ten of the next unit, rounding half
		/// up. For example, 15,000 is above 10,240, so 15000/1024 = 14.65 becomes 15 kb, while
		/// 10,240 stays 10,240 bytes.
		/// </summary>
		static string FileSize(long size) {
			decimal ten = new decimal(10);
			decimal k = new decimal(1024);
			decimal m = k * k;
			decimal g = k * k * k;
			decimal cutoff = ten * k;
			decimal cutoffm = ten * m;
			decimal cutoffg = ten * g;
			
			decimal sizeModified = new decimal(0);
			string units;
			
			if (size > cutoffg) {
				sizeModified = Math.Floor((decimal)size/g + new decimal(0.5));
				units = "gb";
			}
			else if (size > cutoffm) {
				sizeModified = Math.Floor((decimal)size/m + new decimal(0.5));
				units = "mb";
			}
			else if (size > cutoff) {
				sizeModified = Math.Floor((decimal)size/k + new decimal(0.5));
				units = "kb";
			}
			else {
				sizeModified = size;
				units = "bytes";
			}
			
			return string.Format("{0} {1}", sizeModified.ToString("N0", CultureInfo.InvariantCulture), units);
		}
		
		/// <summary>
		/// The percentage is the share of bytes saved, truncated: 1,000 bytes compressed to 300
		/// gives 70%. With no compressed items both totals are zero, so the figure is NaN.
		/// </summary>
		public static string ReportCompression() {
			string report = string.Format("Compressed {0} items of {1} in size to {2} in size. Compression level: {3}%", 
			                              compressedCount,
			                              FileSize(uncompressedBytes),
			                              FileSize(compressedBytes),
			                              Math.Truncate((1.0-(double)compressedBytes/(double)uncompressedBytes)*100.0));
			
			report += Environment.NewLine + string.Format("Did not compress {0} items of {1} in size", 
			                                             rawCount, 
			                                             FileSize(rawBytes));
			
			if(warnings.Count > 0) {
				foreach(var s in warnings) {
					report += Environment.NewLine + "\tWARNING: " + s;
				}
			}
			
			return report;
		}
	}
}
