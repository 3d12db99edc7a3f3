/*
 * Translates terminal transaction statuses for the rest of the system. IsInErrorState flags the
 * two error statuses, and MapToOutputState maps each status onto PedState, folding several
 * statuses into one state where PedState is coarser.
 */
namespace DeviceIntegrator.Devices.TransactionTerminal.MCX.Enums
{
    public static class McxTerminalStatusExtensions
    {
        public static bool IsInErrorState(this TransactionStatus mcxStatus)
        {
            // The two statuses tested here are the ones MapToOutputState reports as Cancelled.
            return mcxStatus == TransactionStatus.ErrorState || mcxStatus == TransactionStatus.UnknownError;
        }

        public static ElavonProtocol.Dto.PedState MapToOutputState(this TransactionStatus mcxStatus)
        {
            switch (mcxStatus)
            {
                case TransactionStatus.Idle:
                    return ElavonProtocol.Dto.PedState.Idle;

                case TransactionStatus.WaitCard:
                    return ElavonProtocol.Dto.PedState.StateWaitingCard;

                case TransactionStatus.WaitPin:
                    // Any PIN wait is reported as PinEntryThirdAttempt rather than as a general
                    // PIN entry state.
                    return ElavonProtocol.Dto.PedState.PinEntryThirdAttempt;

                // Six wait and progress statuses all appear outside as Processing.
                case TransactionStatus.WaitEMVApp:
                case TransactionStatus.WaitHost:
                case TransactionStatus.WaitSign:
                case TransactionStatus.InProgress:
                case TransactionStatus.WaitAction:
                case TransactionStatus.CheckCardCompleted:
                    return ElavonProtocol.Dto.PedState.Processing;

                case TransactionStatus.WaitNoCard:
                    return ElavonProtocol.Dto.PedState.CardRemoval;

                case TransactionStatus.WaitBusy:
                    return ElavonProtocol.Dto.PedState.Busy;

                case TransactionStatus.WaitCopy:
                    return ElavonProtocol.Dto.PedState.StateWaitingPrintCustomerConfirmation;

                case TransactionStatus.WaitAuthCode:
                    return ElavonProtocol.Dto.PedState.Authorizing;

                case TransactionStatus.WaitTrEnd:
                case TransactionStatus.BatchCompleted:
                    return ElavonProtocol.Dto.PedState.Completion;

                case TransactionStatus.DCCCurrency:
                    return ElavonProtocol.Dto.PedState.StateWaitingDccAcceptance;

                case TransactionStatus.CashBackAmount:
                    return ElavonProtocol.Dto.PedState.CashbackEntry;

                case TransactionStatus.ErrorState:
                case TransactionStatus.UnknownError:
                    return ElavonProtocol.Dto.PedState.Cancelled;
            }

            // Any status with no case above, including enum members added later, comes out as
            // Unknown.
            return ElavonProtocol.Dto.PedState.Unknown;
        }
    }
}
