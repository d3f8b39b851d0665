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

			AppendAllText(path, System.Text.Encoding.ASCII.GetString(bytes,0 , bytes.Length));
		}
		public static void WriteAllText(string path, string contents, System.Text.Encoding encoding)
		{
			AppendAllText(path, contents);
		}
	}
}
