// Stand-in for MethodDecorator.Fody's interface, which no registry serves here. An attribute that
// implements it marks the methods it decorates: Init receives the instance, the method and its
// arguments, OnEntry runs before the body, OnExit after it and OnException when it throws.
using System.Reflection;

namespace MethodDecorator.Fody.Interfaces
{
    public interface IMethodDecorator
    {
        void Init(object instance, MethodBase method, object[] args);
        void OnEntry();
        void OnExit();
        void OnException(Exception exception);
    }
}
