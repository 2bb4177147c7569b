/*
 * Holds one label: its address, type, size and name, whether it is used, and whether it falls
 * inside an operand. A new label starts unused, with an empty usageZP map.
 */
using System.Collections.Generic;

namespace Regenerator
{
    public class OpCodeLabel
    {
        public int address { get; set; }

        public OpCodeLabelType type { get; set; }

        public bool used 
        { 
            get; 
            set; 
        }

        // zero page absolute address usages
        public Dictionary<int, bool> usageZP { get; set; }

        public OpCodeLabelSize size { get; set; }

        public string name { get; set; }

        // jump table in middle of operand
        public bool inoperand { get; set; }

        public OpCodeLabel()
        {
            used = false;
            inoperand = false;

            usageZP = new Dictionary<int,bool>();
        }
    }
}
