/*
 * Concrete component subclassing BackgroundPlaneAbstractBehaviour unchanged; it adds no members or
 * overrides.
 */
using UnityEngine;


namespace Vuforia
{
    public class BackgroundPlaneBehaviour : BackgroundPlaneAbstractBehaviour
    {
    }
}
