/*
 * Holds one instruction's opcode byte, name, length, addressing mode and illegal flag.
 */
using System.Windows;

namespace Regenerator
{
    public class Opcode
    {
        public int len;                      // length in bytes
        public byte opcode;
        public string name { get; set; }
        public addr addresing { get; set; }  // addressing mode
        public bool illegal { get; set; }
    }
}
