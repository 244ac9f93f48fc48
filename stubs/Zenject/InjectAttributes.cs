// Stand-in for Zenject's [Inject] / [InjectOptional] attributes (Zenject DI framework): mark members to be injected.
using System;

namespace Zenject
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method
        | AttributeTargets.Constructor | AttributeTargets.Parameter, AllowMultiple = false)]
    public abstract class InjectAttributeBase : Attribute
    {
        public bool Optional { get; set; }
    }

    public class InjectAttribute : InjectAttributeBase
    {
    }

    public class InjectOptionalAttribute : InjectAttributeBase
    {
        public InjectOptionalAttribute()
        {
            Optional = true;
        }
    }
}
