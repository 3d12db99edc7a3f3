/*
 * A new AuthorizationTag starts with an empty, non-null list. LockerAuthorization adds nothing
 * beyond the record id, deletion flag and extension data it inherits from BaseTag.
 */
using System.Collections.Generic;

namespace DeviceIntegrator.Devices.Protocols.Gantner.Commands.Tags.Relaxx
{
    public class AuthorizationTag : BaseTag
    {
        public AuthorizationTag()
        {
            this.LockerAuthorizations = new List<LockerAuthorization>();
        }

        public IList<LockerAuthorization> LockerAuthorizations { get; set; }
    }

    public class LockerAuthorization : BaseTag 
    {
        
    }
}
