/*
 * Holds acquisition settings for data-contract serialization, with object references preserved. X,
 * Y and Z are data members, but InputImageFiles has no DataMember attribute and so is left out of
 * serialized output.
 */
namespace Fenvaza.Simulator.FenvazaModel.Fenvaza.DatasetModel
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using Interface.Dataset;

    [DataContract(IsReference = true)]

    public class AcquisitionParameters : IAcquisitionParameters
    {
        [DataMember] public int X { get; set; }
        [DataMember] public int Y { get; set; }
        [DataMember] public int Z { get; set; }
        
        public List<string> InputImageFiles { get; set; }
    }
}
