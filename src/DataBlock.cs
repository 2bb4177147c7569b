/*
 * Describes one range of the program from start to end, with a type and subtype; the subtype
 * starts as text_petscii.
 */
namespace Regenerator
{
    public class DataBlock
    {
        public int start { get; set; }
        public int end { get; set; }

        public bool stack;      // map over stack range?

        public DataBlockType type { get; set; }
        public DataBlockSubType subType { get; set; }

        public DataBlock()
        {
            subType = DataBlockSubType.text_petscii;
        }
    }
}
