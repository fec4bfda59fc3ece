// Stand-in for Rhino.Mocks, which is not served: the calls the tests make, handed on to Moq.
// As in Rhino, a call nobody stubbed returns null or the type's default, and a stub
// remembers the property values set on it.
using System;
using System.Linq.Expressions;
using Moq;

namespace Rhino.Mocks
{
    public static class MockRepository
    {
        public static T GenerateStub<T>() where T : class
        {
            var mock = Create<T>();
            mock.SetupAllProperties();
            return mock.Object;
        }

        public static T GenerateMock<T>() where T : class
        {
            return Create<T>().Object;
        }

        private static Mock<T> Create<T>() where T : class
        {
            return new Mock<T> { DefaultValueProvider = new DefaultOfTypeProvider() };
        }

        private class DefaultOfTypeProvider : DefaultValueProvider
        {
            protected override object GetDefaultValue(Type type, Mock mock)
            {
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
        }
    }

    public static class Arg<T>
    {
        public static IsArg Is { get; } = new IsArg();

        public class IsArg
        {
            public T Anything => It.IsAny<T>();
        }
    }

    public class MethodOptions<R>
    {
        private readonly Action<R> setReturn;

        public MethodOptions(Action<R> setReturn)
        {
            this.setReturn = setReturn;
        }

        /// <summary>
        /// Returns nothing, unlike Rhino's Return, which hands back the method options for chaining
        /// further settings.
        /// </summary>
        public void Return(R value)
        {
            setReturn(value);
        }
    }

    public class CallOptions
    {
        public Times Times { get; private set; } = Times.Once();

        public CallOptions Repeat => this;

        /// <summary>
        /// Only AtLeastOnce is offered, whereas Rhino's Repeat also has Once, Twice, Times, Never
        /// and Any.
        /// </summary>
        public void AtLeastOnce()
        {
            Times = Times.AtLeastOnce();
        }
    }

    public static class RhinoMocksExtensions
    {
        public static MethodOptions<R> Stub<T, R>(this T mock, Expression<Func<T, R>> action) where T : class
        {
            var setup = Mock.Get(mock).Setup(action);
            return new MethodOptions<R>(value => setup.Returns(value));
        }

        public static void AssertWasCalled<T>(this T mock, Expression<Action<T>> action, Action<CallOptions> setOptions) where T : class
        {
            var options = new CallOptions();
            setOptions(options);
            Mock.Get(mock).Verify(action, options.Times);
        }
    }
}
