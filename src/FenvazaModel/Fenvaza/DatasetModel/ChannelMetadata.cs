/*
 * Describes one channel for data-contract serialization, with object references preserved. Name,
 * colour, the additive flag and the metadata dictionary are data members, but ChannelGroupGuid
 * carries no DataMember attribute and is not serialized.
 */
namespace Fenvaza.Simulator.FenvazaModel.Fenvaza.DatasetModel
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Runtime.Serialization;
    using Interface.Dataset;

    [DataContract(IsReference = true)]
    internal class ChannelMetadata : IChannelMetadata
    {
        [DataMember] public string Name { get; set; }
        [DataMember] public Color Color { get; set; }

        [DataMember] public bool IsAdditive { get; set; }

        [DataMember] public Dictionary<string, object> Metadata { get; set; }
        public Guid? ChannelGroupGuid { get; set; }
    }
}
