// Stand-in for UnityEngine.Assertions (src only imports the namespace): failed assertions are logged as LogType.Assert.
namespace UnityEngine.Assertions
{
    public static class Assert
    {
        public static void IsTrue(bool pCondition, string pMessage = null) { if (!pCondition) Debug.Assert(false, pMessage ?? "Value was False"); }
        public static void IsNotNull(object pValue, string pMessage = null)
        {
            bool isNull = pValue is Object o ? o == null : pValue == null;
            if (isNull) Debug.Assert(false, pMessage ?? "Value was Null");
        }
    }
}
