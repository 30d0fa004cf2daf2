/*
 * Fixed-size char buffer: Size takes effect on the next Clear, which reallocates Data when Size
 * changed and otherwise zero-fills it; Length counts the filled slots.
 */
namespace Brarovo.Input.Processors.BarcodeDrivers
{
    internal sealed class BarcodeBuffer
    {
        public char[] Data { get; private set; }

        public int Length { get; set; }

        public int Size { get; set; }

        public bool Add(char c)
        {
            if (Data != null && Length < Data.Length)
            {
                Data[Length++] = c;
                return true;
            }
            // Fails when Clear has not yet allocated Data or the buffer is full.
            return false;
        }

        public void Clear()
        {
            if (Data == null || Data.Length != Size)
            {
                Data = new char[Size];
            }
            else
            {
                System.Array.Clear(Data, 0, Data.Length);
            }
            Length = 0;
        }
    }
}
