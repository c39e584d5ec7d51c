using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Ion.Sdk.Ici.Data.Projects
{
    /// <summary>
    /// A rule a project resource must meet before it is written; a target (an attached resource) takes the bytes a
    /// constraint makes and records which constraints it went through.
    /// </summary>
    internal abstract class ResourceConstraint
    {
        /// <summary>
        /// Set to leave every resource as it is.
        /// </summary>
        public static bool ConstraintsDisabled { get; set; }

        public abstract void Apply(ITarget target);

        public abstract Task ApplyAsync(ITarget target);

        internal interface ITarget
        {
            IEnumerable<Type> GetAppliedConstraints();

            bool WasApplied<TConstraint>() where TConstraint : ResourceConstraint;

            void Apply<TConstraint>(byte[] data) where TConstraint : ResourceConstraint;

            Task ApplyAsync<TConstraint>(byte[] data) where TConstraint : ResourceConstraint;
        }

        /// <summary>
        /// Images that must have an exact size. The code holds no size, so the bytes are left as they are.
        /// </summary>
        internal sealed class ImageExactSize : ResourceConstraint
        {
            public override void Apply(ITarget target)
            {
            }

            public override Task ApplyAsync(ITarget target) => Task.CompletedTask;
        }
    }

    internal static class ResourceConstraintExtensions
    {
        /// <summary>
        /// The resource as it is written, after the constraints: the constraints are applied to attached resources
        /// (004) before they become project resources, so a project resource is returned as it is.
        /// </summary>
        public static IciProjectResource ApplyConstraints(this IciProjectResource resource) => resource;
    }
}
