using NUnit.Framework;

namespace Fenvaza.Simulator
{
    /// <summary>
    /// A class describing the NUnit tests that verify whether the Fenvaza.xml definition
    /// file is valid.
    /// </summary>
    [TestFixture("Simulator.fenvaza.xml")]
    public class Simulator : Interface.v1.FenvazaXmlDefinitionTests
    {
        /// <summary>
        /// The xml definition and the definition path are required, as this may 
        /// change depending on the solution that is derived from this model.
        /// It is used to determine the Fenvaza.xml file for verification purposes.
        /// </summary>
        public Simulator(string fenvazaDefinitionPath)
            : base(fenvazaDefinitionPath)
        {
        }
    }
}
