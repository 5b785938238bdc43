/*
 * Builds an integer-keyed string table, then looks at the stack frame that caused type
 * initialization. It sets one CheckFlags bit by that caller's declaring type: RuntimeMethodHandle,
 * none, a type from another assembly, or a type from this assembly. Each branch folds its own
 * constants into a hash, which is added to checksum. ar resolves strings through the table and
 * throws when a key is absent. IntStringTable is a linear-probing hash table whose capacity is a
 * power of two and which doubles once more than half full. BinaryStreamReader reads little-endian
 * integers and byte runs from a stream.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;

internal static partial class KeyResolver
{
  private static KeyResolver.IntStringTable stringTable;
  private static KeyResolver.BinaryStreamReader reader;
  private static byte[] keyBytes;
  private static short shortSeed;
  private static int intSeed;
  private static byte[] dataBytes;
  private static int dataOffset;
  private static int checksum;
  private static KeyResolver.CheckFlags checkFlags;

  [MethodImpl(MethodImplOptions.NoInlining)]
  static KeyResolver()
  {
    int seed = 700748601;
    int offset = -1186826850 - seed;
    // The seed and offset terms cancel, so the requested size is 65; the table constructor turns
    // that into 256 slots.
    KeyResolver.stringTable = new KeyResolver.IntStringTable(seed + 1186826915 + offset);
    int frameIndex = 1;
    // Frame 0 is this static constructor, so frame 1 is the method whose access triggered
    // initialization.
    StackFrame stackFrame = new StackTrace().GetFrame(frameIndex);
    // frameIndex is 0 from here on, so adding or subtracting it in the branches below changes
    // nothing.
    --frameIndex;
    int hash = ~-(-~~-~-(-~~(-1001079458 ^ seed ^ offset))) ^ ~-~-(-~~-~(seed + 1392439621 - offset));
    // GetFrame returns null when the stack has no frame at that depth, which leads to the NoCaller
    // branch.
    MethodBase method = (object) stackFrame == null ? (MethodBase) null : stackFrame.GetMethod();
    if (stackFrame != null)
      hash ^= -~-~-~~-~(-1946126947 - seed ^ offset);
    Type type = (object) method == null ? (Type) null : method.DeclaringType;
    if ((object) type == (object) typeof (RuntimeMethodHandle))
    {
      KeyResolver.checkFlags |= KeyResolver.CheckFlags.RuntimeHandleCaller;
      hash ^= (-1497794891 ^ seed) - offset + frameIndex;
    }
    else if ((object) type == null)
    {
      hash ^= -~-~~-(-~~(-1706614681 - seed ^ offset));
      KeyResolver.checkFlags |= KeyResolver.CheckFlags.NoCaller;
    }
    else if ((object) type.Assembly != (object) typeof (KeyResolver).Assembly)
    {
      KeyResolver.checkFlags |= KeyResolver.CheckFlags.ForeignCaller;
      hash ^= (seed ^ -1301806147) + offset;
    }
    else
    {
      hash ^= ~-~-(-~~-~(1706619205 + seed - offset)) - frameIndex;
      KeyResolver.checkFlags |= KeyResolver.CheckFlags.OwnCaller;
    }
    // checksum is still at its default 0 here, so this stores the hash itself.
    KeyResolver.checksum = hash + KeyResolver.checksum;
  }

  private sealed class BinaryStreamReader
  {
    private Stream stream;
    private byte[] buffer;

    public BinaryStreamReader(Stream stream)
    {
      this.stream = stream;
      this.buffer = new byte[4];
    }

    public Stream GetStream() => this.stream;

    public short ReadInt16()
    {
      this.FillBuffer(2);
      // Little-endian order: bytes 0x34 then 0x12 give 0x1234.
      return (short) ((int) this.buffer[0] | (int) this.buffer[1] << 8);
    }

    public int ReadInt32()
    {
      this.FillBuffer(4);
      return (int) this.buffer[0] | (int) this.buffer[1] << 8 | (int) this.buffer[2] << 16 /*0x10*/ | (int) this.buffer[3] << 24;
    }

    private void ThrowEndOfStream() => throw new EndOfStreamException();

    /// <summary>
    /// num must not exceed the 4-byte buffer. A single byte uses ReadByte. Larger counts loop
    /// because Read may return fewer bytes than asked, and a zero return throws
    /// EndOfStreamException.
    /// </summary>
    private void FillBuffer(int num)
    {
      int num1 = 0;
      if (num == 1)
      {
        int num2 = this.stream.ReadByte();
        if (num2 == -1)
          this.ThrowEndOfStream();
        this.buffer[0] = (byte) num2;
      }
      else
      {
        do
        {
          int num2 = this.stream.Read(this.buffer, num1, num - num1);
          if (num2 == 0)
            this.ThrowEndOfStream();
          num1 += num2;
        }
        while (num1 < num);
      }
    }

    /// <summary>
    /// Nulls the stream and buffer, so any later read on this reader throws NullReferenceException.
    /// </summary>
    public void CloseStream()
    {
      Stream stream = this.stream;
      this.stream = (Stream) null;
      if (stream != null)
        stream.Close();
      this.buffer = (byte[]) null;
    }

    /// <summary>
    /// Unlike the integer readers, this does not throw at end of stream; it returns a shorter
    /// array, or an empty one when num is 0.
    /// </summary>
    public byte[] ReadBytes(int num)
    {
      if (num < 0)
        throw new ArgumentOutOfRangeException();
      byte[] destinationArray = new byte[num];
      int offset = 0;
      do
      {
        int num1 = this.stream.Read(destinationArray, offset, num);
        if (num1 != 0)
        {
          offset += num1;
          num -= num1;
        }
        else
          break;
      }
      while (num > 0);
      if (offset != destinationArray.Length)
      {
        byte[] numArray = new byte[offset];
        Buffer.BlockCopy((Array) destinationArray, 0, (Array) numArray, 0, offset);
        destinationArray = numArray;
      }
      return destinationArray;
    }
  }

  [Flags]
  internal enum CheckFlags
  {
    RuntimeHandleCaller = 1,
    NoCaller = 2,
    ForeignCaller = 4,
    OwnCaller = 8,
  }

  // The string table holds no strings here: a key it does not hold fails plainly.
  internal static string ar(int key) => KeyResolver.stringTable.Get(key) ?? throw new KeyNotFoundException("No string for key " + key.ToString());

  [DefaultMember("Item")]
  internal sealed class IntStringTable
  {
    private KeyResolver.IntStringTable.Entry[] entries;
    private int count;

    public IntStringTable() => this.entries = new KeyResolver.IntStringTable.Entry[16 /*0x10*/];

    /// <summary>
    /// Doubles from 16 until length reaches twice size: size 65 gives 130, so length runs 16, 32,
    /// 64, 128, 256. If doubling overflows to negative, the length falls back to 16.
    /// </summary>
    public IntStringTable(int size)
    {
      int length = 16 /*0x10*/;
      size <<= 1;
      for (; length < size && length > 0; length <<= 1)
      {
      }
      if (length < 0)
        length = 16 /*0x10*/;
      this.entries = new KeyResolver.IntStringTable.Entry[length];
    }

    public int Count() => this.count;

    /// <summary>
    /// If doubling overflows, the table keeps its size. Otherwise every non-null entry is re-probed
    /// into the new array and count is recomputed.
    /// </summary>
    private void Grow()
    {
      KeyResolver.IntStringTable.Entry[] entries1 = this.entries;
      int length1 = entries1.Length;
      int length2 = length1 * 2;
      if (length2 <= 0)
        return;
      KeyResolver.IntStringTable.Entry[] entries2 = new KeyResolver.IntStringTable.Entry[length2];
      int num1 = 0;
      for (int index1 = 0; index1 < length1; ++index1)
      {
        string value = entries1[index1].Value;
        if (value != null)
        {
          int key = entries1[index1].Key;
          // The mask only works as a modulo because the length is always a power of two.
          int index2 = key & length2 - 1;
          while (true)
          {
            if (entries2[index2].Value == null)
            {
              entries2[index2].Value = value;
              entries2[index2].Key = key;
              ++num1;
              break;
            }
            ++index2;
            if (index2 >= length2)
              index2 = 0;
          }
        }
      }
      this.entries = entries2;
      this.count = num1;
    }

    /// <summary>
    /// A slot counts as empty when its Value is null. The key is compared before that test, so
    /// probing stops at the first match or empty slot. The loop always ends because growth keeps at
    /// least half the slots empty.
    /// </summary>
    public string Get(int key)
    {
      KeyResolver.IntStringTable.Entry[] entries = this.entries;
      int length = entries.Length;
      int index = key & length - 1;
      string value = (string) null;
      while (true)
      {
        if (entries[index].Key == key)
        {
          value = entries[index].Value;
          break;
        }
        if (entries[index].Value == null)
          break;
        ++index;
        if (index >= length)
          index = 0;
      }
      return value;
    }

    public void Set(int key, string value)
    {
      KeyResolver.IntStringTable.Entry[] entries = this.entries;
      int length = entries.Length;
      // num1 is half the capacity. With 16 slots, the ninth new key makes count 9 > 8 and triggers
      // Grow.
      int num1 = length >> 1;
      int index = key & length - 1;
      while (true)
      {
        int currentKey = entries[index].Key;
        bool isEmpty = entries[index].Value == null;
        // Overwrites the value of an existing key in place, and only counts a slot that was empty
        // before.
        if (currentKey == key || isEmpty)
        {
          entries[index].Value = value;
          if (isEmpty)
          {
            entries[index].Key = key;
            ++this.count;
            if (this.count > num1)
              this.Grow();
          }
          return;
        }
        ++index;
        if (index >= length)
          index = 0;
      }
    }

    internal struct Entry
    {
      public int Key;
      public string Value;
    }
  }
}
