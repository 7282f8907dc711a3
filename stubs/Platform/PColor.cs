// Stand-in for the maker's framework (MelviRix.Platform): a colour, written from the calls that
// src/ makes.
namespace MelviRix.Platform
{
    public struct PColor
    {
        public int A;
        public int R;
        public int G;
        public int B;

        public PColor(int r, int g, int b)
            : this(255, r, g, b)
        {
        }

        public PColor(int a, int r, int g, int b)
        {
            A = a;
            R = r;
            G = g;
            B = b;
        }

        public static PColor Black { get { return new PColor(0, 0, 0); } }
        public static PColor Cyan { get { return new PColor(0, 255, 255); } }
        public static PColor LightGray { get { return new PColor(211, 211, 211); } }
        public static PColor White { get { return new PColor(255, 255, 255); } }
        public static PColor Yellow { get { return new PColor(255, 255, 0); } }
    }
}
