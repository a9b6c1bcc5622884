/*
 * Plain response holder with an error flag, a message and an untyped payload.
 */
namespace WindowsFormsApp
{
    public class JsonResp
    {
        public bool err;
        public string msg;
        public object oResp;
    }
}
