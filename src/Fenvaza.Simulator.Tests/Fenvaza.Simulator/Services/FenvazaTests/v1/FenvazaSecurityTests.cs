using NUnit.Framework;

using Fenvaza.Interface.v1;


namespace Fenvaza.Simulator.FenvazaModel.Fenvaza
{
    /// <summary>
    /// A class describing the NUnit tests that test the module security
    /// functionality.
    ///
    /// This is an implementation of the Fenvaza.Interface.v1.IFenvazaSecurityTests abstract class
    /// </summary>
    [TestFixture("Fenvaza.Simulator.dll")]
    public class FenvazaSecurityTests : Interface.v1.IFenvazaSecurityTests
    {
        /// <summary>
        /// NUnit supplies "Fenvaza.Simulator.dll" from the TestFixture attribute here, and it is
        /// forwarded unchanged to the inherited security tests' base class.
        /// </summary>
        public FenvazaSecurityTests(string fenvazaImaplementationpath)
         : base(fenvazaImaplementationpath)
        {
        }
    }
}
