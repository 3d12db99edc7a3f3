namespace DeviceIntegrator.Devices.AccessServer.Remote
{
    using System.Runtime.Serialization;
    using System;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContractAttribute(Name="EnrollFingerprintEnum", Namespace="http://schemas.datacontract.org/2004/07/ClubApp.SlimService.Devices")]
    public enum EnrollFingerprintEnum
    {
        
        [EnumMemberAttribute()]
        Ok = 0,
        
        [EnumMemberAttribute()]
        BadQuality = 1,
        
        [EnumMemberAttribute()]
        OtherError = 2,
    }
    

    public partial interface IGateService
    {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GateService/ScanCard", ReplyAction="http://tempuri.org/GateService/ScanCardResponse")]
        void ScanCard(System.Guid deviceId, bool access, string cardNumber, string text);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GateService/OpenGate", ReplyAction="http://tempuri.org/GateService/OpenGateResponse")]
        bool OpenGate(string key, string gate, int fortime);
        
        // AccessServer sends state 0 through this operation to close a gate.
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GateService/SetGateState", ReplyAction="http://tempuri.org/GateService/SetGateStateResponse")]
        bool SetGateState(string key, string gate, int state);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GateService/AssignCard", ReplyAction="http://tempuri.org/GateService/AssignCardResponse")]
        void AssignCard(string cardNumber, string lockerNumber);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GateService/AssignCardEx", ReplyAction="http://tempuri.org/GateService/AssignCardExResponse")]
        void AssignCardEx(string cardNumber, long lockerId, string tag, long userId, long roomId, string lockerNumber);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GateService/AssignMasterCard", ReplyAction="http://tempuri.org/GateService/AssignMasterCardResponse")]
        void AssignMasterCard(string cardNumber, long controllerId, string tag);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GateService/DetachCard", ReplyAction="http://tempuri.org/GateService/DetachCardResponse")]
        void DetachCard(string lockerNumber);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GateService/DetachCardById", ReplyAction="http://tempuri.org/GateService/DetachCardByIdResponse")]
        void DetachCardById(long lockerId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GateService/GetUsedLockers", ReplyAction="http://tempuri.org/GateService/GetUsedLockersResponse")]
        LockerInfo[] GetUsedLockers();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GateService/GetLockerInfoByCardNumber", ReplyAction="http://tempuri.org/GateService/GetLockerInfoByCardNumberResponse")]
        LockerInfo GetLockerInfoByCardNumber(string cardNumber);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GateService/GetCardNumberAssignedToLocker", ReplyAction="http://tempuri.org/GateService/GetCardNumberAssignedToLockerResponse")]
        string GetCardNumberAssignedToLocker(string lockerNumber);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GateService/GetUserLockers", ReplyAction="http://tempuri.org/GateService/GetUserLockersResponse")]
        LockerInfo[] GetUserLockers(long userId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GateService/GetLockerInfoByLockerId", ReplyAction="http://tempuri.org/GateService/GetLockerInfoByLockerIdResponse")]
        LockerInfo GetLockerInfoByLockerId(long lockerId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GateService/GetKeyStatus", ReplyAction="http://tempuri.org/GateService/GetKeyStatusResponse")]
        KeyStatus GetKeyStatus(string cardNumber);
        
        // AccessServer reads a null result as no fingerprint reader being connected.
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GateService/EnrollFingerprint", ReplyAction="http://tempuri.org/GateService/EnrollFingerprintResponse")]
        EnrollFingerprintResult EnrollFingerprint(string deviceId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GateService/EnrollFingerprintWith1Image", ReplyAction="http://tempuri.org/GateService/EnrollFingerprintWith1ImageResponse")]
        EnrollFingerprintResult EnrollFingerprintWith1Image(string deviceId, byte[] image);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GateService/EnrollFingerprintWith2Image", ReplyAction="http://tempuri.org/GateService/EnrollFingerprintWith2ImageResponse")]
        EnrollFingerprintResult EnrollFingerprintWith2Image(string deviceId, byte[] image1, byte[] image2);
    }
}
