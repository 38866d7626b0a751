namespace CameraCompanion.RemoteAccess.Private
{
    using Telvonex.Core.DependencyInjection;
    using Telvonex.RemoteAccess.Proxy;
    using System;

    /// <summary>
    /// Class for handling shared secrets.
    /// </summary>
    [SingleInstance]
    internal class SharedSecretService : ISharedSecretService
    {
        private readonly SharedSecret secret;

        /// <summary>
        /// Initializes a new instance of the <see cref="SharedSecretService"/> class.
        /// </summary>
        /// <remarks>Singleton scope.</remarks>
        public SharedSecretService()
        {
            // Each instance gets a new random GUID. Being single-instance, the service hands out
            // one secret that lasts as long as this instance does.
            this.secret = new SharedSecret(Guid.NewGuid().ToString());
        }

        /// <summary>
        /// Gets the shared secret.
        /// </summary>
        /// <returns>A shared secret.</returns>
        public SharedSecret GetSecret()
        {
            return this.secret;
        }
    }
}
