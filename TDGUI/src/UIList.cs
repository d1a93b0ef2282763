/*
 * Holds no state or behaviour beyond a parameterless constructor.
 */
namespace TDGUI
{
    public class UIList
    {
        public UIList()
        {
        }
    }
}
