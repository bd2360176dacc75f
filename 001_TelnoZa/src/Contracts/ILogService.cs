/*
 * Logging contract with six severity levels from Trace to Fatal. Each level has two overloads: one
 * keyed by a name string and one keyed by the sending object, in which the message is optional as
 * well.
 */
using System;
using System.Runtime.CompilerServices;

namespace TelnoZa.Contracts
{
    public interface ILogService
    {
        /// <summary>
        /// Both arguments are optional, so it can be called with no session id and no source.
        /// </summary>
        void Initialize(string sessionId = null, string source = null);

        /// <summary>
        /// The compiler fills the last three parameters through CallerMemberName, CallerLineNumber
        /// and CallerFilePath, so callers normally leave them out and each entry records where it
        /// was made.
        /// </summary>
        void Trace(string name, string message, Exception exception = null, [CallerMemberName] string memberName = null, [CallerLineNumber] int lineNumber = -1, [CallerFilePath] string filePath = null);
        void Debug(string name, string message, Exception exception = null, [CallerMemberName] string memberName = null, [CallerLineNumber] int lineNumber = -1, [CallerFilePath] string filePath = null);
        void Info(string name, string message, Exception exception = null, [CallerMemberName] string memberName = null, [CallerLineNumber] int lineNumber = -1, [CallerFilePath] string filePath = null);
        void Warn(string name, string message, Exception exception = null, [CallerMemberName] string memberName = null, [CallerLineNumber] int lineNumber = -1, [CallerFilePath] string filePath = null);
        void Error(string name, string message, Exception exception = null, [CallerMemberName] string memberName = null, [CallerLineNumber] int lineNumber = -1, [CallerFilePath] string filePath = null);
        void Fatal(string name, string message, Exception exception = null, [CallerMemberName] string memberName = null, [CallerLineNumber] int lineNumber = -1, [CallerFilePath] string filePath = null);

        /// <summary>
        /// Here message defaults to null, whereas the name-keyed overloads require it. Trace("abc",
        /// "msg") binds to the name overload, because string matches more closely than object.
        /// Trace("abc") on its own can bind only here, so the string becomes the sender.
        /// </summary>
        void Trace(object sender, string message = null, Exception exception = null, [CallerMemberName] string memberName = null, [CallerLineNumber] int lineNumber = -1, [CallerFilePath] string filePath = null);
        void Debug(object sender, string message = null, Exception exception = null, [CallerMemberName] string memberName = null, [CallerLineNumber] int lineNumber = -1, [CallerFilePath] string filePath = null);
        void Info(object sender, string message = null, Exception exception = null, [CallerMemberName] string memberName = null, [CallerLineNumber] int lineNumber = -1, [CallerFilePath] string filePath = null);
        void Warn(object sender, string message = null, Exception exception = null, [CallerMemberName] string memberName = null, [CallerLineNumber] int lineNumber = -1, [CallerFilePath] string filePath = null);
        void Error(object sender, string message = null, Exception exception = null, [CallerMemberName] string memberName = null, [CallerLineNumber] int lineNumber = -1, [CallerFilePath] string filePath = null);
        void Fatal(object sender, string message = null, Exception exception = null, [CallerMemberName] string memberName = null, [CallerLineNumber] int lineNumber = -1, [CallerFilePath] string filePath = null);
    }
}
