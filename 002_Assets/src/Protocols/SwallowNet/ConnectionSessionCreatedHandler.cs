/*
 * Declares a generic callback taking a TSession, an Exception and an untyped state object.
 */
using System;

namespace SwallowNet {
    public delegate void ConnectionSessionCreatedHandler<TSession>(TSession session, Exception error, object state);
}
