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
}
