/*
 * Converts Fahrenheit temperatures to Celsius with a single static method.
 */
namespace RALBEREN.EvmeFen.Parser
{
    public class TemperatureUnitUtil
    {
        public static float FahrenheitToCelsius(float value)
        {
            // 0.5555556 is 5/9 as a float. Example: 212 gives 180 × 0.5555556, about 100, and 32
            // gives 0.
            return 0.5555556f * (value - 32);
        }
    }
}
