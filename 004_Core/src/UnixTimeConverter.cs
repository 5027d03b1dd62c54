/*
 * AutoMapper converter that turns Unix seconds into a UTC DateTime through ToDateTime, ignoring
 * the destination value.
 */
using AutoMapper;
using System;
using Core.Utils;
using Core;

namespace Core
{
    public class UnixTimeConverter : ITypeConverter<long, DateTime>
    {
        public DateTime Convert(long source, DateTime destination, ResolutionContext context)
        {
            return source.ToDateTime();
        }
    }
}
