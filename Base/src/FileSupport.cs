/*
 * Static helpers that write a whole string or byte array to a file in one call, each opening a
 * stream, writing once and closing it.
 */
using System.IO;

namespace Base
{
	public static class FileSupport
	{


		public static void AppendAllText( string path, string contents)
		{

			StreamWriter stream = File.AppendText(path);
			stream.Write(contents);

			stream.Close();
		}
      		public static void WriteAllBytes(string path, byte[] bytes)
		{

			// FileMode.Create replaces any existing file content.
			FileStream stream = new FileStream(path, FileMode.Create, FileAccess.Write);
			stream.Write(bytes, 0, bytes.Length);

			stream.Close();
		}
		public static void WriteAllText(string path, string contents, System.Text.Encoding encoding)
		{
			StreamWriter stream = new StreamWriter(path, false, encoding);
			stream.Write(contents);

			stream.Close();
		}
	}
}
