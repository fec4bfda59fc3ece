/*
 * Groups the about data, the health check, the serialized datasets and the simulator settings into
 * one data contract. IsReference keeps objects that are shared in the graph as single entries.
 */
using Fenvaza.Simulator.FenvazaModel.Fenvaza.AboutModel;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Fenvaza.Simulator
{
    [DataContract(IsReference = true)]
    public class SettingsSerialized
    {
        [DataMember]
        public FenvazaModel.Fenvaza.AboutModel.About About { get; set; }

        [DataMember]
        public FenvazaModel.Fenvaza.HealthCheckModel.HealthCheck HealthCheck { get; set; }

        [DataMember]
        public List<DatasetSerialized> DatasetsSerialized { get; set; }

        [DataMember]
        public SimulatorSettingsSerialized SimulatorSettingsSerialized { get; set; }
    }
}
