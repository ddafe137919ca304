using System;
using FilterServiceStandIn;
using Xunit;

namespace Suite.Tests
{
    /// <summary>
    /// The filter-service stand-in, serving all its pipes from one state; its pipe names are
    /// fixed, so every test that talks to it runs in this one collection.
    /// </summary>
    public sealed class FilterServiceFixture : IDisposable
    {
        public FilterService Service = new FilterService().Start();

        public void Restart()
        {
            Service.Dispose();
            Service = new FilterService().Start();
        }

        public void Dispose() => Service.Dispose();
    }

    [CollectionDefinition("filter service")]
    public class FilterServiceCollection : ICollectionFixture<FilterServiceFixture> { }
}
