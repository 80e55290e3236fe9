// Stand-in for the settings of the car-physics asset: the two steering flags that its car
// controller would read.
public class RCC_Settings {
    public static RCC_Settings Instance { get; } = new RCC_Settings();
    public bool useAccelerometerForSteering;
    public bool useSteeringWheelForSteering;
}
