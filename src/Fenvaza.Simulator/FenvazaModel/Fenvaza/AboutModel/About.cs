/*
 * Supplies fixed identity data for the simulator: a constant Guid, 1.0.0 versions, display names
 * and a two-entry detector list. The Id and versions are parsed from their literals again on every
 * read.
 */
using System;
using System.Linq;
using Fenvaza.Interface.About;

namespace Fenvaza.Simulator.FenvazaModel.Fenvaza.AboutModel
{
    public class About : IAbout
    {
        public Guid Id => Guid.Parse("5F8E16E3-0B4C-4CDA-BE8E-638D64F7C8EB"); 
        public Version FenvazaVersion => Version.Parse("1.0.0");
        public Version ApplicationVersion => Version.Parse("1.0.0");
        public string FenvazaName => "Simulator Fenvaza";
        public string ApplicationName => "Simulator";
        /// <summary>
        /// Always the first array entry, so reordering DetectorModels changes the selection.
        /// </summary>
        public string SelectedDetector => DetectorModels.First();
        public string[] DetectorModels { get; } = 
        {
            "Super Sim EDS detector",
            "RENDARIO SuperX EDS Detector"
        };
    }
}
