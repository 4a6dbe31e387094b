/*
 * Exercises the static IoC container in one test whose steps build on each other. It registers a
 * singleton and a keyed per-call factory for a private class, then a constant, then an
 * attribute-driven registration, and finally deregisters. Each assertion depends on the
 * registrations made before it, so the steps cannot be reordered freely.
 */
using System;
using System.Linq;
using QUADATO.Harness.Common.IoC;
using Xunit;

namespace QUADATO.Harness.Common.Tests
{
    public interface IUnitConverter { double Factor { get; } }

    /// <summary>
    /// Names the service interface, a per-call lifetime and the key "inch". TryRegisterType reads
    /// this, so the converter resolves only under that key.
    /// </summary>
    [IoCRegister(typeof(IUnitConverter), LifeDefinition.Instance, "inch")]
    public class InchConverter : IUnitConverter { public double Factor => 25.4; }

    public class IoCTests
    {
        private class Clock { }

        [Fact]
        public void SimpleIoCContainer_ResolvesByLifetimeAndKey()
        {
            SimpleIoCContainer.Register(typeof(Clock), LifeDefinition.Singleton, () => new Clock());
            Assert.Same(SimpleIoCContainer.GetInstance<Clock>(), SimpleIoCContainer.GetInstance<Clock>());
            SimpleIoCContainer.Register(typeof(Clock), LifeDefinition.Instance, () => new Clock(), "fresh");
            Assert.NotSame(SimpleIoCContainer.GetInstance<Clock>("fresh"), SimpleIoCContainer.GetInstance<Clock>("fresh"));

            var fixedClock = new Clock();
            SimpleIoCContainer.RegisterConstant(typeof(Clock), fixedClock);
            Assert.Same(fixedClock, SimpleIoCContainer.GetInstance(typeof(Clock)));
            // A count of 2 means the constant took the unkeyed singleton's place rather than
            // adding a third entry.
            Assert.Equal(2, SimpleIoCContainer.GetInstances<Clock>().Count());

            Assert.True(SimpleIoCContainer.TryRegisterType(typeof(InchConverter)));
            // Clock carries no registration attribute, so the call returns false.
            Assert.False(SimpleIoCContainer.TryRegisterType(typeof(Clock)));
            Assert.Equal(25.4, SimpleIoCContainer.GetInstance<IUnitConverter>("inch").Factor);
            Assert.Null(SimpleIoCContainer.GetInstance<IUnitConverter>());

            // Only the unkeyed entry is removed; the "fresh" registration stays, as the last
            // assertion checks.
            SimpleIoCContainer.DeRegister(typeof(Clock));
            Assert.False(SimpleIoCContainer.HasInstance(typeof(Clock)));
            Assert.Null(SimpleIoCContainer.GetInstance<Clock>());
            Assert.True(SimpleIoCContainer.HasInstance(typeof(Clock), "fresh"));
        }
    }
}
