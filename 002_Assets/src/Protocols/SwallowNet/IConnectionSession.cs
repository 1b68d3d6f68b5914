/*
 * Declares a minimal session contract with one parameterless Start method, the type the SwallowNet
 * delegates take.
 */
namespace SwallowNet {
    public interface IConnectionSession {
        void Start();
    }
}
