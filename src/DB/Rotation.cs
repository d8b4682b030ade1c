/*
 * Picks a motion sensor at startup and turns device acceleration into a tilt angle. Init prefers
 * the gyroscope, then the accelerometer. Disable switches the gyroscope off and marks the sensor
 * unsupported. Update stores the normalized acceleration and its angle in public statics for other
 * code to read.
 */
using UnityEngine;

namespace DB
{
    public static class RotationController
    {
        public enum SensorType
        {
            /// <summary>
            /// Доступен считыватель из акселерометра
            /// </summary>
            accelerometr = 0,
            /// <summary>
            /// Доступен гиррогаметр
            /// </summary>
            gyroscope,
            /// <summary>
            /// Что-то не работает, вообще
            /// </summary>
            notSupported

        }
        /// <summary>
        /// Поддерживаемый тип устройства
        /// </summary>
        private static SensorType currentSensor;

        public static Vector3 gravityRow;

        public static float angle;

        /// <summary>
        ///тип устройства
        /// </summary>
        public static SensorType GetSensorType()
        {
            return currentSensor;
        }

        public static void Init() 
        {
            if (SystemInfo.supportsGyroscope)
            {
                currentSensor = SensorType.gyroscope;
                // Unity's gyroscope only delivers readings while enabled; Disable turns it off
                // again.
                Input.gyro.enabled = true;
                
            }
            else if (SystemInfo.supportsAccelerometer)
            {
                currentSensor = SensorType.accelerometr;
            }
            else
            {
                currentSensor = SensorType.notSupported;
            }
        }

        /// <summary>
        /// отключить тригонаблюдатель
        /// </summary>
        public static void Disable() 
        {
            switch (currentSensor)
            {
                case SensorType.gyroscope:
                    Input.gyro.enabled = false;
                    break;
            }
            currentSensor = SensorType.notSupported;

        }

        public static void Update()
        {
            var gravity = Vector3.zero;

            // Reads Input.acceleration whichever sensor Init picked, notSupported included.
            gravity = Input.acceleration.normalized;

            // Arcsine of the normalized x component, in radians between -π/2 and π/2: x = 0.5
            // gives about 0.524, which is 30°. A zero reading normalizes to zero and gives 0.
            var angle = Mathf.Asin(gravity.x);
            gravityRow = gravity;
            // Qualified because the local angle hides the static field.
            RotationController.angle = angle;
        }
    }
}
