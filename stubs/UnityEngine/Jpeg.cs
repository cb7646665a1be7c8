// Stands in for the engine's JPEG encoder: baseline JPEG, YCbCr 4:4:4, one quantization table, simple fixed-length Huffman tables.
using System;
using System.IO;

namespace UnityEngine
{
    /// <summary>
    /// Encodes Color32 pixels as a baseline JPEG by scaling a fixed quantization table by quality
    /// and writing the header markers. For each 8x8 block of Y, Cb and Cr, it converts colour,
    /// takes a direct cosine transform and quantizes with that one table. It then writes the DC
    /// difference and zigzag AC run/size symbols through a bit writer that stuffs 0x00 after each
    /// 0xFF. Edge blocks repeat the last column and row, and pixel rows are read from the bottom of
    /// the array.
    /// </summary>
    internal static class Jpeg
    {
        static readonly int[] baseTable =
        {
            16, 11, 10, 16, 24, 40, 51, 61, 12, 12, 14, 19, 26, 58, 60, 55, 14, 13, 16, 24, 40, 57, 69, 56,
            14, 17, 22, 29, 51, 87, 80, 62, 18, 22, 37, 56, 68, 109, 103, 77, 24, 35, 55, 64, 81, 104, 113, 92,
            49, 64, 78, 87, 103, 121, 120, 101, 72, 92, 95, 98, 112, 100, 103, 99
        };

        static int[] ZigZag()
        {
            var order = new int[64];
            int i = 0;
            for (int s = 0; s < 15; s++)
                for (int a = Math.Min(s, 7); a >= Math.Max(0, s - 7); a--)
                    order[i++] = s % 2 == 0 ? a * 8 + (s - a) : (s - a) * 8 + a;
            return order;
        }

        class BitWriter
        {
            readonly Stream s; int acc, n;
            public BitWriter(Stream s) { this.s = s; }
            public void Put(int code, int len)
            {
                for (int i = len - 1; i >= 0; i--)
                {
                    acc = acc << 1 | (code >> i & 1);
                    if (++n == 8) { s.WriteByte((byte)acc); if (acc == 0xFF) s.WriteByte(0); acc = 0; n = 0; }
                }
            }
            public void Flush() { while (n != 0) Put(1, 1); }
        }

        static void Marker(Stream s, int marker, byte[] body)
        {
            s.WriteByte(0xFF); s.WriteByte((byte)marker);
            s.WriteByte((byte)((body.Length + 2) >> 8)); s.WriteByte((byte)(body.Length + 2));
            s.Write(body, 0, body.Length);
        }

        /// <summary>AC symbols: EOB, ZRL and every run/size pair; each gets one 8-bit code, in this order.</summary>
        static int[] AcSymbols()
        {
            var list = new int[162];
            int i = 0;
            list[i++] = 0x00; list[i++] = 0xF0;
            for (int run = 0; run < 16; run++) for (int size = 1; size <= 10; size++) list[i++] = run << 4 | size;
            return list;
        }

        static int Category(int v) { v = Math.Abs(v); int c = 0; while (v > 0) { c++; v >>= 1; } return c; }
        static int Bits(int v, int cat) { return v >= 0 ? v : v + (1 << cat) - 1; }

        internal static byte[] Encode(Color32[] pixels, int width, int height, int quality)
        {
            quality = Mathf.Clamp(quality, 1, 100);
            int scale = quality < 50 ? 5000 / quality : 200 - quality * 2;
            var zz = ZigZag();
            var q = new int[64];
            for (int i = 0; i < 64; i++) q[i] = Mathf.Clamp((baseTable[i] * scale + 50) / 100, 1, 255);
            var acSyms = AcSymbols();
            var acCode = new int[256];
            for (int i = 0; i < acSyms.Length; i++) acCode[acSyms[i]] = i;

            var ms = new MemoryStream();
            ms.WriteByte(0xFF); ms.WriteByte(0xD8);
            var dqt = new byte[65];
            for (int i = 0; i < 64; i++) dqt[1 + i] = (byte)q[zz[i]];
            Marker(ms, 0xDB, dqt);
            Marker(ms, 0xC0, new byte[] { 8, (byte)(height >> 8), (byte)height, (byte)(width >> 8), (byte)width, 3, 1, 0x11, 0, 2, 0x11, 0, 3, 0x11, 0 });
            var dht = new MemoryStream();
            dht.WriteByte(0x00);
            for (int len = 1; len <= 16; len++) dht.WriteByte((byte)(len == 4 ? 12 : 0));
            for (int v = 0; v < 12; v++) dht.WriteByte((byte)v);
            dht.WriteByte(0x10);
            for (int len = 1; len <= 16; len++) dht.WriteByte((byte)(len == 8 ? acSyms.Length : 0));
            foreach (var v in acSyms) dht.WriteByte((byte)v);
            Marker(ms, 0xC4, dht.ToArray());
            Marker(ms, 0xDA, new byte[] { 3, 1, 0x00, 2, 0x00, 3, 0x00, 0, 63, 0 });

            var bw = new BitWriter(ms);
            var prevDc = new int[3];
            var block = new double[64];
            for (int by = 0; by < height; by += 8)
                for (int bx = 0; bx < width; bx += 8)
                    for (int comp = 0; comp < 3; comp++)
                    {
                        for (int y = 0; y < 8; y++)
                            for (int x = 0; x < 8; x++)
                            {
                                int px = Math.Min(bx + x, width - 1), py = Math.Min(by + y, height - 1);
                                var p = pixels[(height - 1 - py) * width + px];
                                double v = comp == 0 ? 0.299 * p.r + 0.587 * p.g + 0.114 * p.b
                                         : comp == 1 ? -0.1687 * p.r - 0.3313 * p.g + 0.5 * p.b + 128
                                         : 0.5 * p.r - 0.4187 * p.g - 0.0813 * p.b + 128;
                                block[y * 8 + x] = v - 128;
                            }
                        var coef = new int[64];
                        for (int u = 0; u < 8; u++)
                            for (int v = 0; v < 8; v++)
                            {
                                double sum = 0;
                                for (int y = 0; y < 8; y++)
                                    for (int x = 0; x < 8; x++)
                                        sum += block[y * 8 + x] * Math.Cos((2 * x + 1) * v * Math.PI / 16) * Math.Cos((2 * y + 1) * u * Math.PI / 16);
                                double cu = u == 0 ? Math.Sqrt(0.5) : 1, cv = v == 0 ? Math.Sqrt(0.5) : 1;
                                coef[u * 8 + v] = (int)Math.Round(0.25 * cu * cv * sum / q[u * 8 + v]);
                            }
                        int diff = coef[0] - prevDc[comp];
                        prevDc[comp] = coef[0];
                        int cat = Category(diff);
                        bw.Put(cat, 4);
                        if (cat > 0) bw.Put(Bits(diff, cat), cat);
                        int run = 0;
                        for (int k = 1; k < 64; k++)
                        {
                            int c = Mathf.Clamp(coef[zz[k]], -1023, 1023);
                            if (c == 0) { run++; continue; }
                            while (run > 15) { bw.Put(acCode[0xF0], 8); run -= 16; }
                            int size = Math.Min(Category(c), 10);
                            bw.Put(acCode[run << 4 | size], 8);
                            bw.Put(Bits(c, size), size);
                            run = 0;
                        }
                        if (run > 0) bw.Put(acCode[0x00], 8);
                    }
            bw.Flush();
            ms.WriteByte(0xFF); ms.WriteByte(0xD9);
            return ms.ToArray();
        }
    }
}
