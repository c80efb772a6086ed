namespace Thrust
{
    public class Level
    {
    }
}
