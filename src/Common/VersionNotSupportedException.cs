/*
 * An exception that carries the CpuInfo whose version was rejected, so a handler can report it.
 * Its three constructors mirror those of Exception.
 */
using Sharp.Domain.Common;
using Sharp.Domain.Models;
using System;


namespace Sharp.Domain.Common
{
    class VersionNotSupportedException : Exception
    {
        private CpuInfo _ci;
        public CpuInfo CpuInfo => _ci;
        public VersionNotSupportedException(CpuInfo ci) : base() { _ci = ci; }
        public VersionNotSupportedException(CpuInfo ci, string message) : base(message) { _ci = ci; }

        public VersionNotSupportedException(CpuInfo ci, string message, Exception inner) : base(message, inner) { _ci = ci; }
    }

}
