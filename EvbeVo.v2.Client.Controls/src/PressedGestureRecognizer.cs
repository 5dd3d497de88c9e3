/*
 * Declares an empty internal class with no members or behavior.
 */
namespace EvbeVo.v2.Client.Controls
{
    class PressedGestureRecognizer
    {
    }
}
