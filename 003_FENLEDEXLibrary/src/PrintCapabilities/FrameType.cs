/*
 * Frame choices: None is 0, Frame_01 to Frame_10 are 1 to 10, and B2BFrame_1 to B2BFrame_5 are 11
 * to 15. FrameNone aliases None.
 */
namespace FENLEDEX.Library.PrintCapabilities
{
    public enum FrameType
    {
        None,
        Frame_01,
        Frame_02,
        Frame_03,
        Frame_04,
        Frame_05,
        Frame_06,
        Frame_07,
        Frame_08,
        Frame_09,
        Frame_10,
        B2BFrame_1,
        B2BFrame_2,
        B2BFrame_3,
        B2BFrame_4,
        B2BFrame_5,
        FrameNone = None,
    }
}
