using UnityEngine;
using Solvino;

namespace Solvino
{
    public enum EaseCurve
    {
        In,         // slow at start
        Out,        // slow at end
        InOut,      // slow at beginning and end
    }

    // "Immediate mode" interpolated values. Just give them a target value and a time to get there, and the interpolation will be handled for you.
    // You just need to call Update each frame, and setting the target automatically starts the interpolation
    // use SetTarget to start the interpolation, Update to update the value for the current frame, and GetValue to get the current value (but not update it)

    interface InterpolatedValue<T>
    {
        // Begin interpolating toward a new target value; return true if we were already going that way
        bool SetTarget( T in_target, float in_interpolationDuration = -1.0f );
        // Update by delta time (must be moving toward the target value); returns the updated value
        T Update( float in_deltaTime, bool in_instantaneous = false );
        // Get the current value
        T GetValue();
    }
}
