// Plugin stand-in: a plain replacement for the Sign in with Apple plugin (AppleAuth); this platform does not support it, so every login fails. No part of the game.
using System;
using System.Collections.Generic;
using AppleAuth.Enums;
using AppleAuth.Interfaces;
using AppleAuth.Native;

namespace AppleAuth.Enums
{
    [Flags]
    public enum LoginOptions { None = 0, IncludeFullName = 1 << 0, IncludeEmail = 1 << 1 }
    public enum AuthorizationErrorCode { Unknown = 1000, Canceled = 1001, InvalidResponse = 1002, NotHandled = 1003, Failed = 1004 }
}

namespace AppleAuth.Interfaces
{
    public interface ICredential { }

    public interface IAppleIDCredential : ICredential
    {
        byte[] IdentityToken { get; }
        byte[] AuthorizationCode { get; }
    }

    public interface IAppleError
    {
        int Code { get; }
        string Domain { get; }
        string LocalizedDescription { get; }
    }

    public interface IPayloadDeserializer { }
}

namespace AppleAuth.Extensions
{
    public static class AppleErrorExtensions
    {
        public static AuthorizationErrorCode GetAuthorizationErrorCode(this IAppleError error)
        {
            if (error.Domain == AppleError.AuthorizationErrorDomain && Enum.IsDefined(typeof(AuthorizationErrorCode), error.Code))
                return (AuthorizationErrorCode)error.Code;
            return AuthorizationErrorCode.Unknown;
        }
    }
}

namespace AppleAuth.Native
{
    public class PayloadDeserializer : IPayloadDeserializer { }

    internal class AppleError : IAppleError
    {
        internal const string AuthorizationErrorDomain = "com.apple.AuthenticationServices.AuthorizationError";
        public int Code { get; set; }
        public string Domain { get; set; }
        public string LocalizedDescription { get; set; }
    }
}

namespace AppleAuth
{
    public struct AppleAuthLoginArgs
    {
        public readonly LoginOptions Options;

        public AppleAuthLoginArgs(LoginOptions options) { Options = options; }
    }

    public interface IAppleAuthManager
    {
        void LoginWithAppleId(AppleAuthLoginArgs loginArgs, Action<ICredential> successCallback, Action<IAppleError> errorCallback);
        void Update();
    }

    /// <summary>As in the plugin, answers are queued and delivered by Update(); here every login answers with an error.</summary>
    public class AppleAuthManager : IAppleAuthManager
    {
        private readonly List<Action> pending = new List<Action>();


        /// <summary>
        /// The payload deserializer is ignored here; in the plugin it turns the native answers into
        /// credentials and errors.
        /// </summary>
        public AppleAuthManager(IPayloadDeserializer payloadDeserializer) { }

        public void LoginWithAppleId(AppleAuthLoginArgs loginArgs, Action<ICredential> successCallback, Action<IAppleError> errorCallback)
        {
            // The login options are ignored, and every login gets the NotHandled error on the next
            // Update(). The plugin, on a supported Apple platform, instead shows the system
            // sign-in and asks for the full name and email the options request.
            var error = new AppleError { Code = (int)AuthorizationErrorCode.NotHandled, Domain = AppleError.AuthorizationErrorDomain, LocalizedDescription = "Sign in with Apple is not supported on this platform" };
            pending.Add(() => errorCallback?.Invoke(error));
        }

        public void Update()
        {
            Action[] due = pending.ToArray();
            pending.Clear();
            foreach (Action a in due) a();
        }
    }
}
