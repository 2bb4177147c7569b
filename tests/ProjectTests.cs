/*
 * Build a Project from raw .prg bytes, optionally add data blocks, then check the disassembled
 * lines, the line addresses or the blocks Fill makes. Each test gets its own Project from Load, so
 * no state is shared between tests. The expected listings show the line format: label definitions
 * for addresses outside the program come first. Each line after them gives an address, a label
 * column and an instruction. Label names are a prefix letter followed by four hex digits.
 */
using System.Linq;
using Xunit;

namespace Regenerator
{
	public class ProjectTests
	{
		// A .prg: the load address, low byte first, then the bytes.
		private static Project Load(int loadAddress, params int[] bytes)
		{
			Project project = new Project();
			// A load address of 0xC000 gives the two bytes 0x00 and 0xC0 ahead of the program.
			project.Load(new[] { (byte)(loadAddress & 0xFF), (byte)(loadAddress >> 8) }.Concat(bytes.Select(b => (byte)b)).ToArray());
			return project;
		}

		private static void Block(Project project, int start, int end, DataBlockType type, bool stack = false,
			DataBlockSubType subType = DataBlockSubType.text_petscii)
		{
			// Blocks are keyed by start, so a second block at the same start replaces the first;
			// end is one past the last byte, so 0x1001 to 0x100B covers ten bytes.
			project.dataBlocks[start] = new DataBlock { start = start, end = end, type = type, stack = stack, subType = subType };
		}

		[Fact]
		public void DisassemblesEachOperandFormWithLabels()
		{
			Project project = Load(0xC000,
				0x20, 0x0F, 0xC0,	// jsr
				0xA9, 0x01,			// imm
				0x95, 0xFB,			// zpx
				0xD0, 0xFA,			// rel, back to $C003
				0x4C, 0x00, 0xC0,	// jmp abs
				0x6C, 0x00, 0x03,	// jmp ind, outside the program
				0x00, 0xFF,			// brk skips its byte
				0xA5, 0xFB,			// zp
				0xB6, 0xFB,			// zpy
				0xA1, 0xFB,			// izx
				0xB1, 0xFB,			// izy
				0xAD, 0x00, 0xD0,	// abs, outside
				0xBD, 0x00, 0xD0,	// abx
				0xB9, 0x11, 0xC0,	// aby, inside
				0x60,				// none
				0x02,				// undocumented
				0x4C, 0x00);		// cut off at the end

			project.Disassemble();

			Assert.Equal(0xC000, project.start);
			// end is the last byte itself: the 38 bytes from $C000 end at $C025.
			Assert.Equal(0xC025, project.end);
			// Targets inside the program get a label in their line's label column: s for the jsr
			// target, j for jmp, b for the branch and a for the absolute operand. The bytes that
			// do not make a whole instruction each become .byte.
			Assert.Equal(new[]
			{
				"z00FB = $00FB",
				"e0300 = $0300",
				"eD000 = $D000",
				"$C000  jC000      jsr sC00F",
				"$C003  bC003      lda #$01",
				"$C005             sta z00FB,x",
				"$C007             bne bC003",
				"$C009             jmp jC000",
				"$C00C             jmp (e0300)",
				"$C00F  sC00F      brk",
				"$C011  aC011      lda z00FB",
				"$C013             ldx z00FB,y",
				"$C015             lda (z00FB,x)",
				"$C017             lda (z00FB),y",
				"$C019             lda eD000",
				"$C01C             lda eD000,x",
				"$C01F             lda aC011,y",
				"$C022             rts",
				"$C023             .byte $02",
				"$C024             .byte $4C",
				"$C025             .byte $00",
			}, project.lines);
			// Label definitions carry -1, and the first instruction line carries $C000.
			Assert.Equal(new[] { -1, -1, -1, 0xC000, 0xC003 }, project.lineAddresses.Take(5));
		}

		[Fact]
		public void WritesEachKindOfDataBlock()
		{
			Project project = Load(0x1000,
				0x20,											// jsr running into the next block
				1, 2, 3, 4, 5, 6, 7, 8, 9, 10,					// DATA
				'H', 'I', 0x0D, '"', 'A',						// TEXT
				0x08, 0x09, 0x20, 0x22, 0x80,					// TEXT, screen codes
				0xEA, 0xEA,										// REMOVED
				0x34, 0x12, 0xFF,								// WORD, odd byte
				0x00, 0x10,										// LOOKUP
				0xFF, 0x0F,										// LOOKUP, stack
				0x10, 0x20, 0x00, 0x05,							// HI/LO
				0x0F, 0xFF,										// HI/LO, stack
				0x00, 0x10);									// LO/HI, cut at the program's end

			Block(project, 0x1001, 0x100B, DataBlockType.bytes);
			Block(project, 0x100B, 0x1010, DataBlockType.text);
			Block(project, 0x1010, 0x1015, DataBlockType.text, subType: DataBlockSubType.text_screen);
			Block(project, 0x1015, 0x1017, DataBlockType.removed);
			Block(project, 0x1017, 0x101A, DataBlockType.word);
			Block(project, 0x101A, 0x101C, DataBlockType.pointer);
			Block(project, 0x101C, 0x101E, DataBlockType.pointer, stack: true);
			Block(project, 0x101E, 0x1022, DataBlockType.hilo);
			Block(project, 0x1022, 0x1024, DataBlockType.hilo, stack: true);
			Block(project, 0x1024, 0x1030, DataBlockType.lohi);

			project.Disassemble();

			// The jsr at $1000 has only one byte before the data block, so it becomes .byte. The
			// removed block makes no line. The word block's odd last byte becomes .byte. Stack
			// pointers show the address minus one. The hilo block's high bytes come first: 10,20
			// then 00,05 give $1000 and $2005.
			Assert.Equal(new[]
			{
				"e2005 = $2005",
				"$1000  f1000      .byte $20",
				"$1001             .byte $01,$02,$03,$04,$05,$06,$07,$08",
				"$1009             .byte $09,$0A",
				"$100B             .text \"HI\",$0D,$22,\"A\"",
				"$1010             .screen \"HI \",$22,$80",
				"$1017             .word $1234",
				"$1019             .byte $FF",
				"$101A             .word f1000",
				"$101C             .word f1000-1",
				"$101E             .byte >f1000",
				"$101F             .byte >e2005",
				"$1020             .byte <f1000",
				"$1021             .byte <e2005",
				"$1022             .byte >(f1000-1)",
				"$1023             .byte <(f1000-1)",
				"$1024             .byte <f1000",
				"$1025             .byte >f1000",
			}, project.lines);
		}

		[Fact]
		public void FillMakesBlocksByMode()
		{
			int[] bytes = { 0x01, 'H', 'E', 'L', 'L', 'O', 0x02, 'A', 'B', 0x03, 0x04 };
			string[] expected =
			{
				"bytes 1000-100A",
				"text 1001-1006",
				"bytes 1000-1001,text 1001-1006,bytes 1006-100A",
			};

			for (int mode = 0; mode < 3; mode++)
			{
				Project project = Load(0x1000, bytes);
				Block(project, 0x1000, 0x1002, DataBlockType.word);		// overlaps: removed
				Block(project, 0x100A, 0x100B, DataBlockType.removed);	// outside: stays

				// The range $1000 to $1009 includes both ends, while the blocks Fill makes end one
				// past it, at $100A.
				project.Fill(0x1000, 0x1009, mode, 4);

				Assert.Equal(expected[mode] + ",removed 100A-100B", string.Join(",", project.dataBlocks.Values
					.OrderBy(b => b.start).Select(b => string.Format("{0} {1:X4}-{2:X4}", b.type, b.start, b.end))));
			}
		}

		[Fact]
		public void ShowsPrefixesUserLabelsAndComments()
		{
			Project project = Load(0xC000,
				0x20, 0x06, 0xC0,	// jsr, to a user label
				0x4C, 0x04, 0xC0,	// jmp into its own operand
				0x60);
			// Only the jmp prefix is changed. User labels replace generated names both in operands
			// and in the label column. The jmp target $C004 starts no line, so like chrout it gets
			// a definition line.
			project.prefixJMP = "jump_";
			project.userLabels[0xC006] = "done";
			project.userLabels[0xFFD2] = "chrout";
			project.comments[0xC003] = "loop";

			project.Disassemble();

			Assert.Equal(new[]
			{
				"jump_C004 = $C004",
				"chrout = $FFD2",
				"$C000             jsr done",
				"$C003             jmp jump_C004  ; loop",
				"$C006  done       rts",
			}, project.lines);
		}
	}
}
