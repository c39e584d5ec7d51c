namespace Ion.Sdk.Idi
{
	using System;
	using System.Threading.Tasks;

	/// <summary>
	/// Provides extension methods for <see cref="IObjectInitializer{T}"/> implementations.
	/// </summary>
	internal static class ObjectInitializerExtensions
	{
		/// <summary>
		/// Initializes the target <see cref="IObjectInitializer{T}"/> instance.
		/// </summary>
		/// <typeparam name="T">The type from which the target instance sould be initialized.</typeparam>
		/// <typeparam name="TTarget">The type of the target instance.</typeparam>
		/// <param name="target">The target instance.</param>
		/// <param name="source">The source-instance.</param>
		/// <param name="context">Context informaton.</param>
		/// <returns>The initialized instance.</returns>
		internal static TTarget From<T, TTarget>(this TTarget target, T source, params object[] context)
			where TTarget : IObjectInitializer<T> =>
			(TTarget)target.From(source, context);

		/// <summary>
		/// Initializes the target <see cref="IObjectInitializer{T}"/> instance.
		/// </summary>
		/// <typeparam name="T">The type from which the target instance sould be initialized.</typeparam>
		/// <typeparam name="TTarget">The type of the target instance.</typeparam>
		/// <param name="target">The target instance.</param>
		/// <param name="source">The source-instance.</param>
		/// <param name="context">Context informaton.</param>
		/// <returns>The initialized instance.</returns>
		internal static async Task<TTarget> FromAsync<T, TTarget>(this TTarget target, T source, params object[] context)
			where TTarget : IObjectInitializer<T> =>
			(TTarget)await target.FromAsync(source, context);

		/// <summary>
		/// Creates a target IDO-object from the ID-object.
		/// </summary>
		/// <typeparam name="T">The type of the target object.</typeparam>
		/// <param name="initializer">The ID-object.</param>
		/// <returns>A new target IDO-object.</returns>
		internal static T ToObject<T>(this IObjectInitializer<T> initializer) => initializer.ToObject();

		/// <summary>
		/// Creates a target IDO-object from the ID-object.
		/// </summary>
		/// <typeparam name="T">The type of the target object.</typeparam>
		/// <param name="initializer">The ID-object.</param>
		/// <returns>A new target IDO-object.</returns>
		internal static Task<T> ToObjectAsync<T>(this IObjectInitializer<T> initializer) => initializer.ToObjectAsync();

		/// <summary>
		/// Creates a target type based on the source object.
		/// </summary>
		/// <typeparam name="TTarget">The type of the target object.</typeparam>
		/// <typeparam name="TSource">The type of the source object.</typeparam>
		/// <param name="source">The source object.</param>
		/// <param name="createTarget">A factory for the target object.</param>
		/// <param name="context">Context information.</param>
		/// <returns>An instance of the target type with data initialized from the source object.</returns>
		internal static TTarget Create<TTarget, TSource>(this TSource source, Func<TTarget> createTarget, params object[] context)
			where TTarget : IObjectInitializer<TSource>
		{
			TTarget target = createTarget();
			target.From(source, context);
			return target;
		}

		/// <summary>
		/// Creates a target type based on the source object.
		/// </summary>
		/// <typeparam name="TTarget">The type of the target object.</typeparam>
		/// <typeparam name="TSource">The type of the source object.</typeparam>
		/// <param name="source">The source object.</param>
		/// <param name="createTarget">A factory for the target object.</param>
		/// <param name="context">Context information.</param>
		/// <returns>An instance of the target type with data initialized from the source object.</returns>
		internal static async Task<TTarget> CreateAsync<TTarget, TSource>(this TSource source, Func<Task<TTarget>> createTarget, params object[] context)
			where TTarget : IObjectInitializer<TSource>
		{
			TTarget target = await createTarget();
			await target.FromAsync(source, context);
			return target;
		}

		/// <summary>
		/// Creates a target type based on the source object.
		/// </summary>
		/// <typeparam name="TTarget">The type of the target object.</typeparam>
		/// <typeparam name="TSource">The type of the source object.</typeparam>
		/// <param name="source">The source object.</param>
		/// <param name="createTarget">A factory for the target object.</param>
		/// <param name="context">Context information.</param>
		/// <returns>An instance of the target type with data initialized from the source object.</returns>
		internal static async Task<TTarget> CreateAsync<TTarget, TSource>(this TSource source, Func<TTarget> createTarget, params object[] context)
			where TTarget : IObjectInitializer<TSource>
		{
			TTarget target = createTarget();
			await target.FromAsync(source, context);
			return target;
		}
	}
}
