// Stand-in for the ELF header reader that Firmware/src/ExecutableArmAxf.cs calls (the shape of a
// Kaitai Struct elf.ksy parser, with the lowercase `bits`/`endian` fix). Only the identification
// bytes and e_machine are offered; the parsing is handed on to ELFSharp.
using System;
using System.IO;
using ELFSharp.ELF;

namespace Firmware
{
    public class Elf
    {
        public enum Bits { B32 = 1, B64 = 2 }
        public enum Endian { Le = 1, Be = 2 }
        public enum Machine { Arm = 40, Aarch64 = 183 }

        public class EndianElf
        {
            public Machine Machine { get; private set; }

            internal EndianElf(Machine machine)
            {
                Machine = machine;
            }
        }

        public byte[] Magic { get; private set; }
        public Bits bits { get; private set; }
        public Endian endian { get; private set; }
        public EndianElf Header { get; private set; }

        /// <summary>
        /// Reads the header of the file. Throws when the file cannot be read or is not ELF.
        /// </summary>
        public static Elf FromFile(string path)
        {
            Elf elf = new Elf();
            byte[] magic = new byte[4];
            using (FileStream fs = File.OpenRead(path))
            {
                if (fs.Read(magic, 0, magic.Length) != magic.Length)
                    throw new EndOfStreamException("File too short for an ELF header");
            }
            elf.Magic = magic;

            using (IELF parsed = ELFReader.Load(path))
            {
                elf.bits = parsed.Class == Class.Bit64 ? Bits.B64 : Bits.B32;
                elf.endian = parsed.Endianess == ELFSharp.Endianess.BigEndian ? Endian.Be : Endian.Le;
                // ELFSharp's Machine values are the e_machine numbers of the ELF specification.
                elf.Header = new EndianElf((Machine)(int)parsed.Machine);
            }
            return elf;
        }
    }
}
