/*
 * Contract for setting the TorvirixBE flag from a license id and reading it statically.
 */
using EvbeVo.v2.Client.Domain.Entities;
using System;

namespace EvbeVo.v2.Client.Domain.Services.Interfaces {
    public interface ICustomizationsService {
        void SetTorvirixBE(Guid licenseId);
        public static bool IsTorvirixBE { get; }
    }
}
