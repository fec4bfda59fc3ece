/*
 * Holds the tile image HFW in metres, as the hints show, and revalidates it on each assignment;
 * the default 0.00005 is 50um.
 */
using System.Runtime.Serialization;
using Fenvaza.Interface.Dataset.Parameters;

namespace Fenvaza.Simulator.FenvazaModel.Fenvaza.DatasetModel.Parameters
{
    public class SimulatorDataSetParameterTileImageHfw : SimulatorDataSetParameter, ITileImageHFW
    {
        [DataMember] 
        private double tileImageHfw;

        public double Value
        {
            get => tileImageHfw;
            set
            {
                tileImageHfw = value;
                ValidateTileImageHfw();
            }
        }

        public SimulatorDataSetParameterTileImageHfw()
        {
            IsAvailable = Settings.AcquisitionPropertyAvailable_TileImageHfw;
            // Set through the property so the default is validated and the instance starts valid.
            Value = 0.000050;
        }
        
        void ValidateTileImageHfw()
        {
            // Accepts values in (0, 1]: 0 or less fails here, above 1 fails the next check, and
            // exactly 1 passes.
            if (Value <= 0)
            {
                IsValidHint = "Image HFW must be greater than 0um";
                IsValid = false;
                return;
            }

            if (Value > 1)
            {
                IsValidHint = "Image HFW must be smaller than 1m";
                IsValid = false;
                return;
            }
            
            IsValidHint = null;
            IsValid = true;
        }
    }
}
