/*
 * Exposes read-only position, forward, up and velocity vectors of an object in 3D space.
 */
using Microsoft.Xna.Framework;

namespace Audio3D
{
    public interface IAudioEmitter
    {
        Vector3 Position { get; }
        Vector3 Forward { get; }
        Vector3 Up { get; }
        Vector3 Velocity { get; }
    }
}
