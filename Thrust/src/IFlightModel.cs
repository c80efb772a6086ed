/*
 * Empty abstract base class with a parameterless constructor and no members.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Thrust;

namespace Thrust {
public abstract class IFlightModel  {
    
    public IFlightModel() 
    { 
    
    }

    }
}
