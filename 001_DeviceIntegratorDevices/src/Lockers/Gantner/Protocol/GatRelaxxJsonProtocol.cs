/*
 * Drives a Gantner locker controller through typed request objects instead of XML. Each public
 * method builds one or more requests and calls Send with a wait flag and WAITER_TIMEOUT. Replies
 * arrive in OnCommandReceived, which copies the data it needs into three instance fields and then
 * signals the waiter keyed by the request ID. The public methods read those fields straight after
 * Send returns, so they depend on the reply having been stored by then, and each matching reply
 * overwrites what the previous one stored. CreateMainGatController registers which request and
 * response classes the controller may build.
 */
namespace DeviceIntegrator.Devices.Lockers.Gantner.Protocol
{
    using DeviceIntegrator.Devices.Protocols.Gantner.Commands.Request;
    using DeviceIntegrator.Devices.Protocols.Gantner.Commands.Request.Relaxx;
    using DeviceIntegrator.Devices.Protocols.Gantner.Commands.Response;
    using DeviceIntegrator.Devices.Protocols.Gantner.Commands.Response.Relaxx;
    using DeviceIntegrator.Devices.Protocols.Gantner.Commands.Tags.Relaxx;
    using DeviceIntegrator.Devices.Protocols.Gantner.Controllers;
    using DeviceIntegrator.Devices.Protocols.Gantner.Entities;
    using DeviceIntegrator.Devices.Protocols.Gantner.Enums;
    using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
    using NLog;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    [Dependency]
    public class GatRelaxxJsonProtocol : GantnerJsonProtocol
    {
        private static readonly Logger Logger = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Tag record ID of the first authorization in the last successful
        /// GetAuthorizationsResponse. Guid.Empty means none was found or it could not be parsed.
        /// </summary>
        private Guid _lastAuthorizationRecordId = Guid.Empty;

        /// <summary>
        /// Lockers from the last successful GetLockersResponse; a failed reply leaves the previous
        /// list in place.
        /// </summary>
        private List<GatLockerDto> _lastLockersList = new List<GatLockerDto>();
        /// <summary>
        /// Locker numbers named by authorizations in the last successful GetAuthorizationsResponse,
        /// with duplicates kept.
        /// </summary>
        private List<string> _lastLockersWithbCardAuthorization = new List<string>();

        public override void AssignCard(string cardNumber, long lockerId)
        {
            Logger.Info("GatRelaxxJsonProtocol.AssignCard:: Empty implementation.");
        }

        public override long? AssignCardEx(AssignCardDto assignCardDto)
        {
            Logger.Info($"GatRelaxxJsonProtocol.AssignCardEx:: Trying to assign the card {assignCardDto.CardNumber} to the personal locker ID {assignCardDto.LockerId}.");

            // The lookup supplies the locker's RecordId and group name. An unknown locker number
            // gives null, and the property reads below then throw NullReferenceException.
            var locker = (GatLockerDto)GetLockerInfoByLockerNumber(assignCardDto.LockerNumber);

            // this is required to make the request for new data carrier
            var saveDataCarrierRequest = new SaveDataCarrierRequest();
            saveDataCarrierRequest.Tag = new AuthorizationTag();
            // The generated RecordId is the key that ties the locker authorization below to this
            // tag.
            saveDataCarrierRequest.Tag.GenerateRecordId();
            saveDataCarrierRequest.Tag.Parameters.Add("CardUID", assignCardDto.CardNumber);
            saveDataCarrierRequest.Tag.Parameters.Add("MaxAllowedLockers", 1);
            saveDataCarrierRequest.Tag.Parameters.Add("FirstName", assignCardDto.UserFirstName);
            saveDataCarrierRequest.Tag.Parameters.Add("LastName", assignCardDto.UserLastName);
           
            var lockerAuthorization = new LockerAuthorization();
            lockerAuthorization.Parameters.Add("AuthorizationTagRecordId", saveDataCarrierRequest.Tag.RecordId);
            lockerAuthorization.Parameters.Add("LockerNumber", assignCardDto.LockerNumber);
            lockerAuthorization.Parameters.Add("LockerRecordId", locker.RecordId);
            lockerAuthorization.Parameters.Add("LockerGroupName", locker.LockerGroupName);
            lockerAuthorization.Parameters.Add("ValidFrom", assignCardDto.StartDate);
            lockerAuthorization.Parameters.Add("ValidUntil", assignCardDto.EndDate);
            saveDataCarrierRequest.Tag.LockerAuthorizations.Add(lockerAuthorization);

            // The locker authorization travels inside the data-carrier tag, so one request creates
            // both.
            Send(
                saveDataCarrierRequest,
                true,
                WAITER_TIMEOUT);

            // This protocol gets no operation ID back, so callers always receive null.
            return null;
        }

        public override void DetachCard(string cardNumber, LockerDto locker)
        {
            Logger.Info($"GatRelaxxJsonProtocol.DetachCard:: Trying to detach the card {cardNumber} from the personal locker ID {locker.LockerId}.");

            var getAuthorizationsRequest = new GetAuthorizationsRequest();
            getAuthorizationsRequest.Parameters.Add("CardUID", cardNumber);
            _lastAuthorizationRecordId = Guid.Empty;

            Send(getAuthorizationsRequest,
                true,
                WAITER_TIMEOUT);

            // If the query failed or found no authorization, the field stays empty because it was
            // cleared before the request was sent.
            if (_lastAuthorizationRecordId.Equals(Guid.Empty))
            {
                Logger.Error($"GatRelaxxJsonProtocol.DetachCard:: Failed to get last AuthorizationRecordId!");
                throw new Devices.Errors.DeviceException("2");
            }

            // Only the first authorization of the first tag returned for this CardUID is used, so
            // deleting by its AuthorizationTagRecordId removes that one tag.
            var deleteDataCarrierRequest = new DeleteDataCarrierRequest();
            deleteDataCarrierRequest.Parameters.Add("AuthorizationTagRecordId", _lastAuthorizationRecordId);

            Send(deleteDataCarrierRequest,
                true,
                WAITER_TIMEOUT);
        }

        public override LockerDto[] GetUsedLockers()
        {
            //To endpoint needs to immediately have fresh list of lockers from device
            Send(
                new GetAuthorizationsRequest(),
                true,
                WAITER_TIMEOUT);

            // The authorization query runs first so that both cached lists are current when the
            // filter below reads them. Because that query has no CardUID filter, it also
            // overwrites _lastAuthorizationRecordId.
            Send(
                new GetLockersRequest(),
                true,
                WAITER_TIMEOUT);

            // A locker counts as used when the controller reports a card in it or an authorization
            // names its number. For example, locker "12" with no CardUIDInUse but listed in an
            // authorization is still returned. Matching is an exact, case-sensitive string
            // comparison.
            var allocatedLockers = Enumerable.ToArray(Enumerable.Select(
                Enumerable.Where(
                    _lastLockersList,
                    x => !string.IsNullOrWhiteSpace(x.CardNumber) || Enumerable.Any(
                            _lastLockersWithbCardAuthorization,
                            l => l.Equals(x.LockerNumber))),
            x => (LockerDto)x));

            return allocatedLockers;
        }

        public override LockerDto GetLockerInfoByLockerNumber(string lockerNumber)
        {
            var getLockersRequest = new GetLockersRequest();
            // The request is filtered by LockerNumber, and the cached result is still matched
            // against the number afterwards.
            getLockersRequest.Parameters.Add("LockerNumber", lockerNumber);

            Send(getLockersRequest,
                true,
                WAITER_TIMEOUT);

            // Searches the cached list, so after a failed reply the search runs over the list
            // stored by an earlier successful query. Returns null when no number matches.
            return _lastLockersList.FirstOrDefault(x => x.LockerNumber.Equals(lockerNumber));
        }

        protected override void OnCommandReceived(CommandResponse response)
        {
            // _isOpened follows the status of every reply, so a single failed reply sets it to
            // false.
            _isOpened = response.RequestStatus.Successful;

            if (_isOpened)
            {
                // Replies are told apart by Caption matched against the response class name. Other
                // successful replies, such as save or delete confirmations, store nothing.
                switch (response.Caption)
                {
                    case nameof(GetAuthorizationsResponse):
                        _lastAuthorizationRecordId = GetLastAuthorizationRecordId((GetAuthorizationsResponse)response);
                        _lastLockersWithbCardAuthorization = GetLockersWithCardAuthorization((GetAuthorizationsResponse)response);
                        break;
                    case nameof(GetLockersResponse):
                        _lastLockersList = GetLockersFromResponse((GetLockersResponse)response);
                        break;
                }
            }

            // Also signalled for failed and unrecognised replies, so the waiter tied to this
            // request ID is reached in every case.
            SignalWaiter(response.RequestId.ToString());
        }

        protected override IMainController CreateMainGatController()
        {
            // Six request classes are registered as client requests and four response classes as
            // server responses.
            var reqTypes = new[]
            {
                typeof(SaveDataCarrierRequest),
                typeof(GetAuthorizationsRequest),
                typeof(DeleteDataCarrierRequest),
                typeof(GetLockersRequest),
                typeof(AuthenticationRequestA),
                typeof(AuthenticationRequestB)
            };
            var respTypes = new[]
            {
                typeof(SaveDataCarrierResponse),
                typeof(GetAuthorizationsResponse),
                typeof(DeleteDataCarrierResponse),
                typeof(GetLockersResponse)
            };

            var commandTypes = reqTypes.Select(req => new CommandDocumentationEntity
            {
                CommandType = CommandType.ClientRequest,
                IsRequest = true,
                Name = req.Name,
                ClassType = req
            })
                                .Concat(respTypes.Select(resp => new CommandDocumentationEntity
                                {
                                    CommandType = CommandType.ServerResponse,
                                    IsRequest = false,
                                    Name = resp.Name,
                                    ClassType = resp
                                })).ToList();

            // The two authentication replies are registered under the base class names but mapped
            // to the Ex classes, so a reply named AuthenticationResponseA maps to
            // AuthenticationResponseAEx.
            commandTypes.Add(new CommandDocumentationEntity
            {
                CommandType = CommandType.ServerResponse,
                IsRequest = false,
                Name = nameof(AuthenticationResponseA),
                ClassType = typeof(AuthenticationResponseAEx)
            });

            commandTypes.Add(new CommandDocumentationEntity
            {
                CommandType = CommandType.ServerResponse,
                IsRequest = false,
                Name = nameof(AuthenticationResponseB),
                ClassType = typeof(AuthenticationResponseBEx)
            });

            // The finished list holds twelve entries.
            return MainController<GenericRequestEx, GenericResponseEx>.GetInstance(commandTypes);
        }

        private List<GatLockerDto> GetLockersFromResponse(GetLockersResponse response)
        {
            // AllowedForRent is true only for lockers in PersonalLocker mode. CardNumber holds
            // CardUIDInUse, which can be blank for a free locker.
            return response.Lockers
                .Select(x => new GatLockerDto
                {
                    CardNumber = x.CardUIDInUse,
                    LockerNumber = x.Number,
                    AllowedForRent = x.LockerMode == GetLockersResponse.LockerMode.PersonalLocker,
                    LockerControllerId = x.LockerControllerId,
                    LockerGroupId = x.LockerGroupId,
                    LockerGroupName = x.LockerGroupName,
                    RecordId = x.RecordId
                }).ToList();
        }

        private Guid GetLastAuthorizationRecordId(GetAuthorizationsResponse response)
        {
            // Only the first tag and its first locker authorization are read; a missing or empty
            // level at either step gives Guid.Empty.
            if (response.Tag == null || !response.Tag.Any())
            {
                return Guid.Empty;
            }
            
            var tag = response.Tag.First();

            if (tag.LockerAuthorizations == null || !tag.LockerAuthorizations.Any())
            {
                return Guid.Empty;
            }

            var lockerAuthorization = tag.LockerAuthorizations.First();

            // The parameter value is turned into text and parsed. Text that is not a GUID also
            // gives Guid.Empty, which makes DetachCard throw.
            if (!Guid.TryParse(lockerAuthorization.Parameters["AuthorizationTagRecordId"].ToString(), out var result))
            {
                result = Guid.Empty;
            }

            return result;
        }

        private List<string> GetLockersWithCardAuthorization(GetAuthorizationsResponse response)
        {
            // Tags with a null LockerAuthorizations list are skipped. Authorizations without
            // a locker number are skipped.
            if (response.Tag == null)
            {
                return new List<string>();
            }

            // The authorizations of every tag are flattened into one list of locker-number
            // strings.
            return response.Tag
                .Where(x => x.LockerAuthorizations != null)
                .SelectMany(x => x.LockerAuthorizations.Select(l => l.Parameters["LockerNumber"]))
                .Where(l => l != null)
                .Select(l => l.ToString())
                .ToList();
        }
    }
}
