// Stand-in for android.view.Gravity's flags: where a view sits in its space.
using System;

namespace Android.Views
{
    [Flags]
    public enum GravityFlags
    {
        NoGravity = 0,
        Left = 3,
        Right = 5,
        Center = 17,
        Start = 0x800003,
        End = 0x800005
    }
}
