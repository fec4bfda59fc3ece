using NUnit.Framework;

using Fenvaza.Interface.v1.ApplicationLogger;


namespace Fenvaza.Simulator.FenvazaModel.Fenvaza.ApplicationLogger
{
    /// <summary>
    /// A class describing the NUnit tests that test the module logger
    /// functionality.
    ///
    /// This is an implementation of the Fenvaza.Interface.v1.ApplicationLogger.IApplicationLoggerTests abstract class
    /// </summary>
    [TestFixture("Fenvaza.Simulator.dll")]
    public class ApplicationLogger : Interface.v1.ApplicationLogger.IApplicationLoggerTests
    {
        /// <summary>
        /// NUnit passes the TestFixture argument "Fenvaza.Simulator.dll" to this constructor, and
        /// it is handed unchanged to the inherited logger tests' base class.
        /// </summary>
        public ApplicationLogger(string fenvazaImaplementationpath)
         : base(fenvazaImaplementationpath)
        {
        }
    }
}
