// Stand-in for Netcode's byte buffers: values written to a writer are read back in order from a reader
// over its bytes. Copies of a writer or reader share one position, as the packers that take them by value need.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Unity.Netcode
{
	public struct FastBufferWriter
	{
		internal readonly BinaryWriter data;

		internal FastBufferWriter(BinaryWriter data) => this.data = data;

		public struct Options
		{
		}

		public void WriteValueSafe<T>(in T value, Options unused = default) where T : unmanaged => data.Write(MemoryMarshal.AsBytes(new ReadOnlySpan<T>(in value)));

		public void WriteValueSafe<T>(T[] value, Options unused = default) where T : unmanaged
		{
			data.Write(value.Length);
			data.Write(MemoryMarshal.AsBytes(value.AsSpan()));
		}
	}

	public struct FastBufferReader
	{
		internal readonly BinaryReader data;

		internal FastBufferReader(BinaryReader data) => this.data = data;

		public void ReadValueSafe<T>(out T value, FastBufferWriter.Options unused = default) where T : unmanaged
		{
			value = default;
			data.Read(MemoryMarshal.AsBytes(new Span<T>(ref value)));
		}

		public void ReadValueSafe<T>(out T[] value, FastBufferWriter.Options unused = default) where T : unmanaged
		{
			value = new T[data.ReadInt32()];
			data.Read(MemoryMarshal.AsBytes(value.AsSpan()));
		}
	}

	public static class BytePacker
	{
		public static void WriteValueBitPacked(FastBufferWriter writer, int value) => writer.data.Write7BitEncodedInt(value);

		public static void WriteValueBitPacked(FastBufferWriter writer, ulong value) => writer.data.Write7BitEncodedInt64((long)value);
	}

	public static class ByteUnpacker
	{
		public static void ReadValueBitPacked(FastBufferReader reader, out int value) => value = reader.data.Read7BitEncodedInt();

		public static void ReadValueBitPacked(FastBufferReader reader, out ulong value) => value = (ulong)reader.data.Read7BitEncodedInt64();
	}
}
