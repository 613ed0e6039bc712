// Stands in for the service's model files (models.example/modelnew/ID.h3d): writes a model description of
// data/models.json (nodes with name, parent, local pos/rot/scale and an optional box with one material) as
// .h3d v1 (DESIGN.md): a BinaryWriter payload with 16-bit quantised vertices and normals, as the app's
// ReadVector3Array16bit reads them, packed by LZMA behind the 13-byte header that DecompressFileLZMA reads.
using System;
using System.IO;
using System.Numerics;
using System.Text.Json.Nodes;
using SharpCompress.Compressors.LZMA;

namespace Server
{
	public static class H3d
	{
		// the six faces of a box: outward normal, then the two axes of the face (u x v = normal)
		static readonly Vector3[] facce =
		{
			Vector3.UnitX, -Vector3.UnitZ, Vector3.UnitY,
			-Vector3.UnitX, Vector3.UnitZ, Vector3.UnitY,
			Vector3.UnitY, Vector3.UnitX, -Vector3.UnitZ,
			-Vector3.UnitY, Vector3.UnitX, Vector3.UnitZ,
			Vector3.UnitZ, Vector3.UnitX, Vector3.UnitY,
			-Vector3.UnitZ, -Vector3.UnitX, Vector3.UnitY
		};

		public static byte[] Scrivi(JsonArray nodi)
		{
			MemoryStream payload = new MemoryStream();
			BinaryWriter w = new BinaryWriter(payload);
			w.Write(1);
			w.Write(nodi.Count);
			foreach (JsonNode n in nodi)
			{
				w.Write((string)n["name"]);
				w.Write((int?)n["parent"] ?? -1);
				Terna(w, Vettore(n["pos"], 0f));
				Terna(w, Vettore(n["rot"], 0f));
				Terna(w, Vettore(n["scale"], 1f));
				JsonNode box = n["box"];
				if (box == null)
				{
					w.Write(0);
					continue;
				}

				// a box: 4 vertices a face, two triangles a face, wound as Unity draws the front
				Vector3 mezzo = Vettore(box["size"], 1f) / 2f, centro = Vettore(box["center"], 0f);
				Vector3[] vertici = new Vector3[24], normali = new Vector3[24];
				for (int f = 0; f < 6; f++)
				{
					Vector3 c = centro + facce[f * 3] * mezzo, u = facce[f * 3 + 1] * mezzo, v = facce[f * 3 + 2] * mezzo;
					vertici[f * 4] = c - u - v;
					vertici[f * 4 + 1] = c + u - v;
					vertici[f * 4 + 2] = c + u + v;
					vertici[f * 4 + 3] = c - u + v;
					for (int k = 0; k < 4; k++)
						normali[f * 4 + k] = facce[f * 3];
				}
				w.Write(24);
				Quantizza(w, vertici);
				Quantizza(w, normali);
				for (int i = 0; i < 24; i++)
				{
					w.Write(i % 4 == 1 || i % 4 == 2 ? 1f : 0f);
					w.Write(i % 4 >= 2 ? 1f : 0f);
				}
				w.Write(1);
				w.Write(36);
				for (int f = 0; f < 6; f++)
				{
					foreach (int k in new[] { 0, 1, 2, 0, 2, 3 })
						w.Write(f * 4 + k);
				}

				JsonNode mat = n["material"];
				w.Write((string)mat?["name"] ?? (string)n["name"]);
				JsonArray colore = mat?["color"]?.AsArray();
				for (int i = 0; i < 4; i++)
					w.Write(colore != null && i < colore.Count ? (byte)(int)colore[i] : (byte)255);
				w.Write((string)mat?["tex"] ?? string.Empty);
			}
			w.Flush();
			return Comprimi(payload.ToArray());
		}

		static Vector3 Vettore(JsonNode a, float predefinito)
		{
			return a == null ? new Vector3(predefinito) : new Vector3((float)a[0], (float)a[1], (float)a[2]);
		}

		static void Terna(BinaryWriter w, Vector3 v)
		{
			w.Write(v.X);
			w.Write(v.Y);
			w.Write(v.Z);
		}

		// min x, max x, min y, max y, min z, max z, then x, y, z of each vector as 0..65535 across that range
		static void Quantizza(BinaryWriter w, Vector3[] a)
		{
			Vector3 min = a[0], max = a[0];
			foreach (Vector3 v in a)
			{
				min = Vector3.Min(min, v);
				max = Vector3.Max(max, v);
			}
			for (int i = 0; i < 3; i++)
			{
				w.Write(min[i]);
				w.Write(max[i]);
			}
			foreach (Vector3 v in a)
			{
				for (int i = 0; i < 3; i++)
					w.Write(max[i] == min[i] ? (ushort)0 : (ushort)Math.Round((v[i] - min[i]) / (max[i] - min[i]) * 65535f));
			}
		}

		// 5 LZMA property bytes, the unpacked length (int64, little-endian), the LZMA stream
		static byte[] Comprimi(byte[] dati)
		{
			MemoryStream compresso = new MemoryStream();
			byte[] proprieta;
			using (LzmaStream lzma = new LzmaStream(LzmaEncoderProperties.Default, false, compresso))
			{
				lzma.Write(dati, 0, dati.Length);
				proprieta = lzma.Properties;
			}
			MemoryStream file = new MemoryStream();
			file.Write(proprieta, 0, proprieta.Length);
			file.Write(BitConverter.GetBytes((long)dati.Length), 0, 8);
			byte[] corpo = compresso.ToArray();
			file.Write(corpo, 0, corpo.Length);
			return file.ToArray();
		}
	}
}
