/*
 * Holds three settable strings and joins them with single spaces in ToString, where a null part
 * adds nothing, so ("a", null, "c") gives "a  c".
 */
namespace UICommon
{
    public class StringTuple
    {
        public StringTuple(string s1, string s2, string s3)
        {
            String1 = s1;
            String2 = s2;
            String3 = s3;
        }
        public string String1 { get; set; }
        public string String2 { get; set; }
        public string String3 { get; set; }
        public override string ToString()
        {
            return String1 + " " + String2 + " " + String3;
        }

    }
}
