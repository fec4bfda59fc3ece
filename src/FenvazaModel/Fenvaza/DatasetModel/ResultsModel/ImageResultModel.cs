/*
 * Defines the stored form of one acquired image and of an extra result file. The interface-typed
 * parameters are mirrored into a concrete copy that the data contract can write. After reading,
 * that copy fills the interface property. The hash is recomputed from the path, metadata, channel
 * and id each time it is read.
 */
namespace Fenvaza.Simulator.FenvazaModel.Fenvaza.DatasetModel.ResultsModel.ImageResultModel
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using System.Security.Cryptography;
    using System.Text;
    using Interface.Dataset;
    using Interface.Dataset.Results;

    [DataContract(IsReference = true)]
    public class ImageResult : IImageResult
    {
        [DataMember] private string resultHash;
        [DataMember] public Guid Id { get; set; }

        [DataMember] public Guid ChannelId { get; set; }

        /// <summary>
        /// The value must not be null because its X, Y and Z are read to build the serializable
        /// copy.
        /// </summary>
        public IAcquisitionParameters AcquisitionParameters
        {
            get=> acquisitionParameters;
            set
            {
                acquisitionParameters = value;
                AcquisitionParametersSerializable = new AcquisitionParameters() {X = value.X, Y = value.Y, Z = value.Z};
            } 
        }
            
        private IAcquisitionParameters acquisitionParameters;
        private AcquisitionParameters acquisitionParametersSerializable;

        [DataMember]
        public AcquisitionParameters AcquisitionParametersSerializable
        {
            get => acquisitionParametersSerializable;
            // During deserialization the interface field is still empty, so it takes this copy;
            // after that, only the serializable field is updated.
            set
            {
                if (acquisitionParameters == null)
                {
                    acquisitionParameters = value;
                }
                acquisitionParametersSerializable = value;
            }
        } 
        [DataMember] public string ImagePath { get; set; }
        [DataMember] public Dictionary<string, object> Metadata { get; set; }
        public string ResultHash
        {
            get
            {
                using (MD5 md5 = MD5.Create())
                {
                    // The hash input joins path, metadata pairs separated by ";", channel id and
                    // image id; a null metadata dictionary adds nothing, and the Base64 MD5 digest
                    // is also stored in the serialized field.
                    md5.ComputeHash(Encoding.UTF8.GetBytes(ImagePath + (Metadata == null ? null : string.Join(";", Metadata)) + ChannelId.ToString() + Id.ToString()));
                    resultHash = Convert.ToBase64String(md5.Hash);
                    return resultHash;
                }
            }
        }

        public List<IResultFile> ExtraFiles { get; } = new List<IResultFile>();
    }

    [DataContract(IsReference = true)]
    [Serializable]
    public class ResultFile : IResultFile
    {
        /// <summary>
        /// Pairs a display name with a file reference; both are serialized as data members.
        /// </summary>
        public ResultFile(string name, string file)
        {
            Name = name;
            File = file;
        }

        [DataMember] public string Name { get; set; }
        [DataMember] public string File { get; set; }
    }
}
