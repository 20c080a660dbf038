using System.Runtime.InteropServices;
using Xunit;

namespace KNmPsateBD.Tests
{
    public class KNmPsateTests
    {
        [Fact]
        public void CallBeforeSetAppserverIsCOMException()
        {
            var client = new KNmPsate();
            object dataOut;
            Assert.Throws<COMException>(() => client.Generic(new object[] { "a" }, out dataOut));
        }
    }
}
