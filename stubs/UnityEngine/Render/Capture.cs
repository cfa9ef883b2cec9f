// Stand-in for UnityEngine.ScreenCapture and Gizmos: a screenshot is a blank PNG of the screen's size; gizmos draw nothing, as in a player build.
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawSphere(Vector3 center, float radius) { }
    }

    public static class ScreenCapture
    {
        /// <summary>
        /// The file is written before this returns, unlike Unity, which writes the screenshot
        /// later, at the end of the frame.
        /// </summary>
        public static void CaptureScreenshot(string filename, int superSize = 1)
        {
            int w = Screen.width * superSize, h = Screen.height * superSize;
            using FileStream f = File.Create(filename);
            f.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            MemoryStream hdr = new MemoryStream();
            Int(hdr, w); Int(hdr, h);
            hdr.Write(new byte[] { 8, 2, 0, 0, 0 });
            Chunk(f, "IHDR", hdr.ToArray());
            MemoryStream data = new MemoryStream();
            using (ZLibStream z = new ZLibStream(data, CompressionLevel.Fastest, true))
            {
                byte[] row = new byte[1 + w * 3];
                for (int y = 0; y < h; y++) z.Write(row);
            }
            Chunk(f, "IDAT", data.ToArray());
            Chunk(f, "IEND", new byte[0]);
        }

        static void Int(Stream s, int v) => s.Write(new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v });

        static void Chunk(Stream s, string type, byte[] body)
        {
            byte[] t = System.Text.Encoding.ASCII.GetBytes(type);
            Int(s, body.Length);
            s.Write(t);
            s.Write(body);
            uint c = 0xFFFFFFFF;
            foreach (byte[] part in new[] { t, body })
                foreach (byte b in part)
                {
                    c ^= b;
                    for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
                }
            Int(s, (int)~c);
        }
    }
}
