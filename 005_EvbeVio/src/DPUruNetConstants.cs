// StorePoint imports DPUruNet.Constants as a namespace (using DPUruNet.Constants; bare ResultCode), while
// FingerPrint, member, Vipcard and superpoint write Constants.ResultCode after using DPUruNet;.
// This alias lets both forms name the same types of the DPUruNet stand-in.
global using Constants = DPUruNet.Constants;
