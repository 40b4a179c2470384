using DeviceServiceEx.Handshake;

namespace OPC.AutoWeighingSystem.Business.CustomScale
{
    /// <summary>
    /// The PC side of the rubber scale: asks the PLC to start a measurement.
    /// </summary>
    public class RubberScaleEx
    {
        private readonly IPCRequestHandshake measurementStart;

        public RubberScaleEx(IPCRequestHandshake measurementStart)
        {
            this.measurementStart = measurementStart;
        }

        public void MeasurementStart()
        {
            measurementStart?.DeviceAction();
        }
    }
}
