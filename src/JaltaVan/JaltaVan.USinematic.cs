/*
 * Enums in the JaltaVan namespace for spline shape and orientation, UI layer and screen anchor,
 * and the value types a property can hold.
 */
using System;
using UnityEngine;
using JaltaVan;

namespace JaltaVan
{
    public enum SplineOrientationMode
    {
        ManualOrientation,
        LookAtTransform,
        LookAhead
    }
	
    public enum SplineType
    {
        StraightLine,
        QuadraticBezier,
        CubicBezier,
        CatmullRom
    }
	
    public enum UILayer
    {
        Front,
        Middle,
        Back
    }
    
    public enum UIPosition
    {
        Center,
        TopLeft,
        TopRight,
        BottomLeft,
        BottomRight
    }
    
    public enum PropertyTypeInfo
    {
        /// <summary>
        /// None sits at -1, so Int starts at 0 and the other members count up from there.
        /// </summary>
        None = -1,
        Int,
        Long,
        Float,
        Double,
        Bool,
        
        Vec2,
        Vec3,
        Vec4,
        Quat,
        Colour
    }
}
