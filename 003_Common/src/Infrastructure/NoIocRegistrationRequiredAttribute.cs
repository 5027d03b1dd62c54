/*
 * Marker attribute for interfaces and classes with a settable Feature, ExceptForFeature.
 */
using System;

namespace Common.Infrastructure
{
	[AttributeUsage(AttributeTargets.Interface | AttributeTargets.Class)]
	public sealed class NoIocRegistrationRequiredAttribute : Attribute
	{
		public Feature ExceptForFeature { get; set; }
	}
}
