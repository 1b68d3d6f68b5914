/*
 * Declares a callback receiving one untyped userToken object and returning nothing.
 */
namespace SwallowNet {
    public delegate void HandleSentHandler(object userToken);
}
