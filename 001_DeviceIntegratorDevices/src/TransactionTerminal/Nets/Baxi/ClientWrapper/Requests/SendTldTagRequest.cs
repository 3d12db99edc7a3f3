/*
 * Turns a TLD type and a list of tags into SendTldArgs: each tag is serialized with
 * TLDTag.ToByteArray, and the bytes are joined in argument order into one field, while the type is
 * written as its GetDescription text.
 */
using System.Collections.Generic;
using System.Linq;
using DeviceIntegrator.Devices.TransactionTerminal.Nets.Baxi.ClientWrapper.Tags;
using DeviceIntegrator.Infrastructure.Extension;
using Newtonsoft.Json;

namespace DeviceIntegrator.Devices.TransactionTerminal.Nets.Baxi.ClientWrapper.Requests
{
    public sealed class SendTLDTagRequest : IRequest<BBS.BAXI.SendTldArgs>
    {
        public SendTLDTagRequest(TLDType type, params TLDTag[] tags)
        {
            _type = type;
            _tags = tags;
        }

        public BBS.BAXI.SendTldArgs Transform()
        {
            // SelectMany is lazy and ToArray below runs it, so tags are serialized on each
            // Transform call; with no tags the field is an empty array.
            var bytes = _tags.SelectMany(x => x.ToByteArray());
            return new BBS.BAXI.SendTldArgs
            {
                TldType = _type.GetDescription(),
                TldField = bytes.ToArray()
            };
        }

        private readonly TLDType _type;
        private readonly IEnumerable<TLDTag> _tags;
    }
}
