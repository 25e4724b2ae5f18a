// Plugin stand-in: a plain replacement for Unity Gaming Services (Unity.Services.Core, Unity.Services.Authentication); both succeed at once. No part of the game.
using System.Threading.Tasks;

namespace Unity.Services.Core
{
    public static class UnityServices
    {
        public static Task InitializeAsync() => Task.CompletedTask;
    }
}

namespace Unity.Services.Authentication
{
    public interface IAuthenticationService
    {
        Task SignInAnonymouslyAsync();
    }

    public static class AuthenticationService
    {
        public static IAuthenticationService Instance { get; } = new AnonymousAuthenticationService();

        private class AnonymousAuthenticationService : IAuthenticationService
        {
            public Task SignInAnonymouslyAsync() => Task.CompletedTask;
        }
    }
}
