// Stand-in for the LZMA decoder of the 7-Zip LZMA SDK (SevenZip.Compression.LZMA.Decoder):
// it hands the stream on to SharpCompress's LzmaStream.
using System.IO;
using SharpCompress.Compressors.LZMA;

namespace SevenZip.Compression.LZMA
{
	public class Decoder : ISetDecoderProperties
	{
		byte[] properties;

		// the 5 property bytes: lc/lp/pb and the dictionary size
		public void SetDecoderProperties(byte[] properties)
		{
			this.properties = (byte[])properties.Clone();
		}

		// inSize is not needed, as in the SDK; outSize -1 decodes up to the end marker; progress is not reported
		public void Code(Stream inStream, Stream outStream, long inSize, long outSize, ICodeProgress progress)
		{
			LzmaStream lzma = new LzmaStream(properties, inStream, -1, outSize);
			lzma.CopyTo(outStream);
		}
	}
}
