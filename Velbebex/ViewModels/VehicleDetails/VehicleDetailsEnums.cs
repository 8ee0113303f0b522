namespace Velbebex.ViewModels.VehicleDetails
{
    /// <summary>
    /// Transmissions a vehicle's details name (shown under VehicleDetails.TransmissionType.*).
    /// </summary>
    public enum TransmissionType
    {
        Manual,
        Automatic,
    }

    /// <summary>
    /// Fuels a vehicle's details name (shown under VehicleDetails.FuelType.*).
    /// </summary>
    public enum FuelType
    {
        Petrol,
        Diesel,
        Electric,
    }

    /// <summary>
    /// How an engine's cylinders are laid out.
    /// </summary>
    public enum EngineConfiguration
    {
        Inline,
        V,
        Flat,
    }

    /// <summary>
    /// The state of the vehicle while a test is taken.
    /// </summary>
    public enum TestCondition
    {
        Idle,
        Cranking,
        Running,
    }
}
