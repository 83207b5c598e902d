/*
 * Builds FILE_WRITE with file_path, offset, num_bytes and the content; bytes must not be null,
 * since its Length is read.
 */
using System;
using UtilsNS = Utils;

namespace Smp2Commands
{
	public class CommandFileWrite : Command
	{
		public		const string	CMD_STR =		"FILE_WRITE";

		public CommandFileWrite(
			string 				file_path,
			long 				offset,
			byte[]				bytes,
			int 				timeout_msec = 5000
			)
			: base(CMD_STR, timeout_msec)
		{
			SetParameter("file_path", file_path);
			SetParameter("offset", offset.ToString());
			SetParameter("num_bytes", bytes.Length.ToString());

			// Content that passes the check goes as ASCII text in bytes_ascii; anything else goes
			// as base64 in bytes_b64, where every 3 bytes become 4 characters, so 300 bytes become
			// 400.
			if (UtilsNS.Arrays.IsTextArrayAndValidXmlValue(bytes))
			{
				SetParameter("bytes_ascii", System.Text.Encoding.ASCII.GetString(bytes));
			}
			else 
			{
				SetParameter("bytes_b64", System.Convert.ToBase64String(bytes));
			}
		}
	}
}
