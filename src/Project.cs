using System;
using System.Collections.Generic;
using System.Windows;
using Microsoft.Win32;
using System.Linq;

namespace Regenerator
{
	public enum DataBlockType
	{
		bytes   = 0,
		text    = 1,
		removed = 2,
		word    = 3,
		pointer = 4,
		hilo    = 5,
		lohi    = 6,
	}

	public enum DataBlockSubType
	{
		text_petscii = 0,
		text_screen  = 1,
	}

	public enum OpCodeLabelSize
	{
		byteSize = 0,
		wordSize = 1,
		none     = 2,
	}

	public enum OpCodeLabelType
	{
		branch   = 0,
		jump     = 1,
		sub      = 2,
		table    = 3,			// jump table (rts trick)
		absolute = 4,			// e.g. lda $c000
		pointer  = 5,			// e.g. lda ($c000),y
		external = 6,			// i.e. from a different file
		user     = 7,			// user defined
		loaded   = 8,			// from monitor file
	}

	public enum addr
	{
		none		= 0,		// instructions with no addressing mode (e.g. nop)
		imm			= 1,		// #nn			immediate
		zp			= 2,		// nn 			zero page
		zpx			= 3,		// nn,X 		zero page indexed
		zpy			= 4,		// nn,Y 		zero page indexed
		izx			= 5,		// (nn,X) 		zero page indirect indexed
		izy			= 6,		// (nn),Y 		zero page indirect preindexed
		abs			= 7,		// nnnn 		absolute
		abx			= 8,		// nnnn,X 		absolute indexed
		aby			= 9,		// nnnn,Y 		absolute indexed
		ind			= 10,		// (nnnn)		indirect
		/// <summary>
		/// The operand byte is a signed offset from the following instruction, written as the
		/// target address it reaches.
		/// </summary>
		rel			= 11,		// nnnn 		relative
		/// <summary>
		/// On the 6502, brk pushes a return address two bytes past its opcode, so the byte after it
		/// is skipped.
		/// </summary>
		brk			= 12,		// brk instruction
	}

	/// <summary>
	/// A loaded program and what the user made of it: data blocks, comments and labels.
	/// Disassemble turns it into the listing that the main window shows.
	/// </summary>
	public class Project
	{
		public byte[] data = new byte[0];	// the program's bytes, without the load address
		public int start;					// load address
		public int end = -1;				// last address, inclusive

		// All keyed by address.
		public IDictionary<int, DataBlock> dataBlocks = new Dictionary<int, DataBlock>();
		public IDictionary<int, string> comments = new Dictionary<int, string>();
		public IDictionary<int, string> userLabels = new Dictionary<int, string>();

		// Label prefixes, one for each box of LabelsWindow.
		public string prefixJMP = "j";
		public string prefixZP = "z";
		public string prefixField = "f";
		public string prefixJSR = "s";
		public string prefixAbs = "a";
		public string prefixBRA = "b";
		public string prefixExt = "e";

		// The listing; lineAddresses holds -1 where a line has no address.
		public List<string> lines = new List<string>();
		public List<int> lineAddresses = new List<int>();

		private IDictionary<int, OpCodeLabel> labels = new Dictionary<int, OpCodeLabel>();

		// The documented opcodes: each entry is a name, then its addressing modes, each followed by
		// its opcode byte in hex.
		private static readonly string[] opcodeTable =
		{
			"adc imm 69 zp 65 zpx 75 abs 6D abx 7D aby 79 izx 61 izy 71",
			"and imm 29 zp 25 zpx 35 abs 2D abx 3D aby 39 izx 21 izy 31",
			"asl none 0A zp 06 zpx 16 abs 0E abx 1E",
			"bcc rel 90", "bcs rel B0", "beq rel F0", "bmi rel 30", "bne rel D0", "bpl rel 10", "bvc rel 50", "bvs rel 70",
			"bit zp 24 abs 2C",
			"brk brk 00",
			"clc none 18", "cld none D8", "cli none 58", "clv none B8",
			"cmp imm C9 zp C5 zpx D5 abs CD abx DD aby D9 izx C1 izy D1",
			"cpx imm E0 zp E4 abs EC",
			"cpy imm C0 zp C4 abs CC",
			"dec zp C6 zpx D6 abs CE abx DE",
			"dex none CA", "dey none 88",
			"eor imm 49 zp 45 zpx 55 abs 4D abx 5D aby 59 izx 41 izy 51",
			"inc zp E6 zpx F6 abs EE abx FE",
			"inx none E8", "iny none C8",
			"jmp abs 4C ind 6C",
			"jsr abs 20",
			"lda imm A9 zp A5 zpx B5 abs AD abx BD aby B9 izx A1 izy B1",
			"ldx imm A2 zp A6 zpy B6 abs AE aby BE",
			"ldy imm A0 zp A4 zpx B4 abs AC abx BC",
			"lsr none 4A zp 46 zpx 56 abs 4E abx 5E",
			"nop none EA",
			"ora imm 09 zp 05 zpx 15 abs 0D abx 1D aby 19 izx 01 izy 11",
			"pha none 48", "php none 08", "pla none 68", "plp none 28",
			"rol none 2A zp 26 zpx 36 abs 2E abx 3E",
			"ror none 6A zp 66 zpx 76 abs 6E abx 7E",
			"rti none 40", "rts none 60",
			"sbc imm E9 zp E5 zpx F5 abs ED abx FD aby F9 izx E1 izy F1",
			"sec none 38", "sed none F8", "sei none 78",
			"sta zp 85 zpx 95 abs 8D abx 9D aby 99 izx 81 izy 91",
			"stx zp 86 zpy 96 abs 8E",
			"sty zp 84 zpx 94 abs 8C",
			"tax none AA", "tay none A8", "tsx none BA", "txa none 8A", "txs none 9A", "tya none 98",
		};

		private static readonly IDictionary<int, Opcode> opcodes = MakeOpcodes();

		// The operand's form for each addressing mode, in the order of addr; {0} is the value or label.
		private static readonly string[] operandForms =
		{
			"", "#{0}", "{0}", "{0},x", "{0},y", "({0},x)", "({0}),y", "{0}", "{0},x", "{0},y", "({0})", "{0}", ""
		};

		private static IDictionary<int, Opcode> MakeOpcodes()
		{
			IDictionary<int, Opcode> table = new Dictionary<int, Opcode>();

			foreach (string entry in opcodeTable)
			{
				string[] parts = entry.Split(' ');

				for (int i = 1; i < parts.Length; i += 2)
				{
					Opcode opcode = new Opcode();
					opcode.name = parts[0];
					opcode.addresing = (addr)Enum.Parse(typeof(addr), parts[i]);
					opcode.opcode = Convert.ToByte(parts[i + 1], 16);

					switch (opcode.addresing)
					{
					case addr.none: opcode.len = 1; break;
					case addr.abs:
					case addr.abx:
					case addr.aby:
					case addr.ind: opcode.len = 3; break;
					default: opcode.len = 2; break;
					}

					table[opcode.opcode] = opcode;
				}
			}

			return table;
		}

		/// <summary>
		/// The first two bytes are the load address, low byte first; the rest is the program.
		/// </summary>
		public void Load(byte[] file)
		{
			start = file[0] + file[1] * 256;
			data = new byte[file.Length - 2];
			Array.Copy(file, 2, data, 0, data.Length);
			end = start + data.Length - 1;

			dataBlocks.Clear();
			comments.Clear();
			userLabels.Clear();
		}

		/// <summary>
		/// Rebuilds lines and lineAddresses. The first walk makes a label for every address that an
		/// operand or a lookup entry names, the user labels replace those at their addresses, and
		/// the second walk writes the listing with them.
		/// </summary>
		public void Disassemble()
		{
			labels = new Dictionary<int, OpCodeLabel>();
			Walk();

			foreach (KeyValuePair<int, string> userLabel in userLabels)
			{
				OpCodeLabel label = new OpCodeLabel();
				label.address = userLabel.Key;
				label.type = OpCodeLabelType.user;
				label.name = userLabel.Value;
				labels[userLabel.Key] = label;
			}

			Walk();

			// Labels that no line starts at are written at the top instead.
			HashSet<int> lineStarts = new HashSet<int>(lineAddresses);
			List<string> equates = new List<string>();

			foreach (OpCodeLabel label in labels.Values.OrderBy(l => l.address))
			{
				if (!lineStarts.Contains(label.address))
				{
					equates.Add(string.Format("{0} = ${1:X4}", label.name, label.address));
				}
			}

			lines.InsertRange(0, equates);
			lineAddresses.InsertRange(0, Enumerable.Repeat(-1, equates.Count));
		}

		/// <summary>
		/// Fills from..to (inclusive): mode 0 with one DATA block, mode 1 with a TEXT block over
		/// each run of at least minLength PETSCII characters, mode 2 as mode 1 with DATA blocks
		/// over the bytes between and around the runs.
		/// </summary>
		public void Fill(int from, int to, int mode, int minLength)
		{
			foreach (KeyValuePair<int, DataBlock> pair in dataBlocks.ToList())
			{
				if (pair.Value.start <= to && pair.Value.end > from)
				{
					dataBlocks.Remove(pair.Key);
				}
			}

			if (mode == 0)
			{
				AddBlock(from, to + 1, DataBlockType.bytes);
				return;
			}

			int rest = from;	// first byte not yet in a block

			for (int address = from; address <= to; address++)
			{
				int runEnd = address;

				while (runEnd <= to && Byte(runEnd) >= 0x20 && Byte(runEnd) <= 0x5F)
				{
					runEnd++;
				}

				if (runEnd - address >= minLength)
				{
					if (mode == 2 && rest < address)
					{
						AddBlock(rest, address, DataBlockType.bytes);
					}
					AddBlock(address, runEnd, DataBlockType.text);
					rest = runEnd;
				}

				address = Math.Max(address, runEnd - 1);
			}

			if (mode == 2 && rest <= to)
			{
				AddBlock(rest, to + 1, DataBlockType.bytes);
			}
		}

		private void AddBlock(int blockStart, int blockEnd, DataBlockType type)
		{
			DataBlock block = new DataBlock();
			block.start = blockStart;
			block.end = blockEnd;
			block.type = type;
			dataBlocks[blockStart] = block;
		}

		private int Byte(int address)
		{
			return data[address - start];
		}

		private int Word(int address)
		{
			return Byte(address) + Byte(address + 1) * 256;
		}

		private void Walk()
		{
			lines = new List<string>();
			lineAddresses = new List<int>();

			int address = start;

			while (address <= end)
			{
				DataBlock block;
				Opcode opcode;

				if (dataBlocks.TryGetValue(address, out block))
				{
					// End is exclusive, cut at the program's end.
					int blockEnd = Math.Min(block.end, end + 1);
					WriteBlock(block, blockEnd);
					address = blockEnd;
				}
				else if (!opcodes.TryGetValue(Byte(address), out opcode) || !Fits(address, opcode.len))
				{
					AddLine(address, string.Format(".byte ${0:X2}", Byte(address)));
					address++;
				}
				else
				{
					AddLine(address, Instruction(address, opcode));
					address += opcode.len;
				}
			}
		}

		// An instruction fits when its bytes stay within the program and run into no block.
		private bool Fits(int address, int length)
		{
			for (int i = 1; i < length; i++)
			{
				if (address + i > end || dataBlocks.ContainsKey(address + i))
				{
					return false;
				}
			}

			return true;
		}

		private string Instruction(int address, Opcode opcode)
		{
			string value;

			switch (opcode.addresing)
			{
			case addr.none:
			case addr.brk:
				return opcode.name;
			case addr.imm:
				value = string.Format("${0:X2}", Byte(address + 1));
				break;
			case addr.rel:
				value = Reference((address + 2 + (sbyte)Byte(address + 1)) & 0xFFFF, OpCodeLabelType.branch, OpCodeLabelSize.wordSize);
				break;
			default:
				OpCodeLabelType type = OpCodeLabelType.absolute;

				switch (opcode.opcode)
				{
				case 0x4C: type = OpCodeLabelType.jump; break;
				case 0x20: type = OpCodeLabelType.sub; break;
				case 0x6C: type = OpCodeLabelType.pointer; break;
				}

				if (opcode.len == 2)
				{
					value = Reference(Byte(address + 1), type, OpCodeLabelSize.byteSize);
				}
				else
				{
					value = Reference(Word(address + 1), type, OpCodeLabelSize.wordSize);
				}
				break;
			}

			return opcode.name + " " + string.Format(operandForms[(int)opcode.addresing], value);
		}

		/// <summary>
		/// The name of the label at address; the first reference to an address makes its label.
		/// </summary>
		private string Reference(int address, OpCodeLabelType type, OpCodeLabelSize size)
		{
			OpCodeLabel label;

			if (!labels.TryGetValue(address, out label))
			{
				label = new OpCodeLabel();
				label.address = address;
				label.size = size;
				label.type = (address < start || address > end) ? OpCodeLabelType.external : type;
				labels[address] = label;

				string prefix = prefixField;	// pointer and table

				if (size == OpCodeLabelSize.byteSize)
				{
					prefix = prefixZP;
				}
				else
				{
					switch (label.type)
					{
					case OpCodeLabelType.external: prefix = prefixExt; break;
					case OpCodeLabelType.jump: prefix = prefixJMP; break;
					case OpCodeLabelType.sub: prefix = prefixJSR; break;
					case OpCodeLabelType.branch: prefix = prefixBRA; break;
					case OpCodeLabelType.absolute: prefix = prefixAbs; break;
					}
				}

				label.name = string.Format("{0}{1:X4}", prefix, address);
			}

			return label.name;
		}

		// A lookup entry: with stack the table holds the target - 1 (the rts trick).
		private string Entry(int value, bool stack, string stackForm)
		{
			if (!stack)
			{
				return Reference(value, OpCodeLabelType.pointer, OpCodeLabelSize.wordSize);
			}

			return string.Format(stackForm, Reference((value + 1) & 0xFFFF, OpCodeLabelType.table, OpCodeLabelSize.wordSize));
		}

		private void WriteBlock(DataBlock block, int blockEnd)
		{
			int length = blockEnd - block.start;
			int pairs = length / 2;

			switch (block.type)
			{
			case DataBlockType.bytes:
				for (int address = block.start; address < blockEnd; address += 8)
				{
					List<string> bytes = new List<string>();

					for (int i = address; i < Math.Min(address + 8, blockEnd); i++)
					{
						bytes.Add(string.Format("${0:X2}", Byte(i)));
					}
					AddLine(address, ".byte " + string.Join(",", bytes));
				}
				return;

			case DataBlockType.text:
				bool screen = block.subType == DataBlockSubType.text_screen;

				for (int address = block.start; address < blockEnd; address += 32)
				{
					AddLine(address, (screen ? ".screen " : ".text ") + Text(address, Math.Min(address + 32, blockEnd), screen));
				}
				return;

			case DataBlockType.removed:
				return;

			case DataBlockType.word:
				for (int i = 0; i < pairs; i++)
				{
					AddLine(block.start + i * 2, string.Format(".word ${0:X4}", Word(block.start + i * 2)));
				}
				break;

			case DataBlockType.pointer:
				for (int i = 0; i < pairs; i++)
				{
					AddLine(block.start + i * 2, ".word " + Entry(Word(block.start + i * 2), block.stack, "{0}-1"));
				}
				break;

			default:
				// HI/LO holds the high bytes in its first half, LO/HI the low bytes.
				bool hilo = block.type == DataBlockType.hilo;
				int high = hilo ? block.start : block.start + pairs;
				int low = hilo ? block.start + pairs : block.start;
				string[] names = new string[pairs];

				for (int i = 0; i < pairs; i++)
				{
					names[i] = Entry(Byte(high + i) * 256 + Byte(low + i), block.stack, "({0}-1)");
				}
				for (int i = 0; i < pairs; i++)
				{
					AddLine(block.start + i, (hilo ? ".byte >" : ".byte <") + names[i]);
				}
				for (int i = 0; i < pairs; i++)
				{
					AddLine(block.start + pairs + i, (hilo ? ".byte <" : ".byte >") + names[i]);
				}
				break;
			}

			// An odd byte left over at the end of a WORD or LOOKUP block.
			if (length % 2 == 1)
			{
				AddLine(blockEnd - 1, string.Format(".byte ${0:X2}", Byte(blockEnd - 1)));
			}
		}

		/// <summary>
		/// Quoted runs of the characters that printable bytes stand for, and $XX for the others.
		/// PETSCII $20-$5F stand for the same ASCII character; screen codes $00-$1F for the one $40
		/// higher and $20-$3F for the same. A quote is always written $22.
		/// </summary>
		private string Text(int from, int to, bool screen)
		{
			List<string> items = new List<string>();
			string run = "";

			for (int address = from; address < to; address++)
			{
				int b = Byte(address);
				int c = -1;

				if (screen && b < 0x20)
				{
					c = b + 0x40;
				}
				else if (b >= 0x20 && b <= (screen ? 0x3F : 0x5F))
				{
					c = b;
				}

				if (c != -1 && c != '"')
				{
					run += (char)c;
					continue;
				}

				if (run != "")
				{
					items.Add("\"" + run + "\"");
					run = "";
				}
				items.Add(string.Format("${0:X2}", b));
			}

			if (run != "")
			{
				items.Add("\"" + run + "\"");
			}

			return string.Join(",", items);
		}

		private void AddLine(int address, string text)
		{
			OpCodeLabel label;
			string comment;
			string name = labels.TryGetValue(address, out label) ? label.name : "";
			string line = string.Format("${0:X4}  {1,-10} {2}", address, name, text);

			if (comments.TryGetValue(address, out comment))
			{
				line += "  ; " + comment;
			}

			lines.Add(line);
			lineAddresses.Add(address);
		}
	}
}
