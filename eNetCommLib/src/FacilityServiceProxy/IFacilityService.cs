namespace eNetCommLib.FacilityServiceProxy {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://TELRANOR.JalnoDex.Services/FacilityServices/", ConfigurationName="FacilityServiceProxy.IFacilityService")]
    public interface IFacilityService {
        [System.ServiceModel.OperationContractAttribute(Action="http://TELRANOR.JalnoDex.Services/FacilityServices/IFacilityService/AddHealthCareOrgani" +
            "zation", ReplyAction="http://TELRANOR.JalnoDex.Services/FacilityServices/IFacilityService/AddHealthCareOrgani" +
            "zationResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(GeneralFault), Action="http://TELRANOR.JalnoDex.Services/FacilityServices/IFacilityService/AddHealthCareOrgani" +
            "zationGeneralFaultFault", Name="GeneralFault", Namespace="http://schemas.datacontract.org/2004/07/JalnoDexServices")]
        AddHealthCareOrganizationResponse AddHealthCareOrganization(AddHealthCareOrganizationRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://TELRANOR.JalnoDex.Services/FacilityServices/IFacilityService/GetHealthCareOrgani" +
            "zationList", ReplyAction="http://TELRANOR.JalnoDex.Services/FacilityServices/IFacilityService/GetHealthCareOrgani" +
            "zationListResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(GeneralFault), Action="http://TELRANOR.JalnoDex.Services/FacilityServices/IFacilityService/GetHealthCareOrgani" +
            "zationListGeneralFaultFault", Name="GeneralFault", Namespace="http://schemas.datacontract.org/2004/07/JalnoDexServices")]
        GetHealthcareOrganizationListResponse GetHealthCareOrganizationList(bool IncludeDeleted);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://TELRANOR.JalnoDex.Services/FacilityServices/IFacilityService/GetHealthCareOrgani" +
            "zationListForDevice", ReplyAction="http://TELRANOR.JalnoDex.Services/FacilityServices/IFacilityService/GetHealthCareOrgani" +
            "zationListForDeviceResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(GeneralFault), Action="http://TELRANOR.JalnoDex.Services/FacilityServices/IFacilityService/GetHealthCareOrgani" +
            "zationListForDeviceGeneralFaultFault", Name="GeneralFault", Namespace="http://schemas.datacontract.org/2004/07/JalnoDexServices")]
        GetHealthcareOrganizationListResponse GetHealthCareOrganizationListForDevice(GetHealthCareOrganizationListForDeviceRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://TELRANOR.JalnoDex.Services/FacilityServices/IFacilityService/GetHealthCareOrgani" +
            "zationByID", ReplyAction="http://TELRANOR.JalnoDex.Services/FacilityServices/IFacilityService/GetHealthCareOrgani" +
            "zationByIDResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(GeneralFault), Action="http://TELRANOR.JalnoDex.Services/FacilityServices/IFacilityService/GetHealthCareOrgani" +
            "zationByIDGeneralFaultFault", Name="GeneralFault", Namespace="http://schemas.datacontract.org/2004/07/JalnoDexServices")]
        GetHealthcareOrganizationDetailsResponse GetHealthCareOrganizationByID(GetHealthcareOrganizationDetailsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://TELRANOR.JalnoDex.Services/FacilityServices/IFacilityService/UpdateHealthCareOrga" +
            "nizationByID", ReplyAction="http://TELRANOR.JalnoDex.Services/FacilityServices/IFacilityService/UpdateHealthCareOrga" +
            "nizationByIDResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(GeneralFault), Action="http://TELRANOR.JalnoDex.Services/FacilityServices/IFacilityService/UpdateHealthCareOrga" +
            "nizationByIDGeneralFaultFault", Name="GeneralFault", Namespace="http://schemas.datacontract.org/2004/07/JalnoDexServices")]
        UpdateHealthcareOrganizationResponse UpdateHealthCareOrganizationByID(UpdateHealthcareOrganizationRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://TELRANOR.JalnoDex.Services/FacilityServices/IFacilityService/AddHealthCareOrgani" +
            "zationLink", ReplyAction="http://TELRANOR.JalnoDex.Services/FacilityServices/IFacilityService/AddHealthCareOrgani" +
            "zationLinkResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(GeneralFault), Action="http://TELRANOR.JalnoDex.Services/FacilityServices/IFacilityService/AddHealthCareOrgani" +
            "zationLinkGeneralFaultFault", Name="GeneralFault", Namespace="http://schemas.datacontract.org/2004/07/JalnoDexServices")]
        AddHealthCareOrganizationLinkageResponse AddHealthCareOrganizationLink(AddHealthCareOrganizationLinkageRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://TELRANOR.JalnoDex.Services/FacilityServices/IFacilityService/GetHealthCareOrgani" +
            "zationLinkList", ReplyAction="http://TELRANOR.JalnoDex.Services/FacilityServices/IFacilityService/GetHealthCareOrgani" +
            "zationLinkListResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(GeneralFault), Action="http://TELRANOR.JalnoDex.Services/FacilityServices/IFacilityService/GetHealthCareOrgani" +
            "zationLinkListGeneralFaultFault", Name="GeneralFault", Namespace="http://schemas.datacontract.org/2004/07/JalnoDexServices")]
        GetHealthCareOrganizationLinkageListResponse GetHealthCareOrganizationLinkList(GetHealthCareOrganizationLinkageListRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://TELRANOR.JalnoDex.Services/FacilityServices/IFacilityService/GetOrganizationLinka" +
            "geRecord", ReplyAction="http://TELRANOR.JalnoDex.Services/FacilityServices/IFacilityService/GetOrganizationLinka" +
            "geRecordResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(GeneralFault), Action="http://TELRANOR.JalnoDex.Services/FacilityServices/IFacilityService/GetOrganizationLinka" +
            "geRecordGeneralFaultFault", Name="GeneralFault", Namespace="http://schemas.datacontract.org/2004/07/JalnoDexServices")]
        GetOrganizationLinkageRecordResponse GetOrganizationLinkageRecord(GetOrganizationLinkageRecordRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://TELRANOR.JalnoDex.Services/FacilityServices/IFacilityService/ApproveOrganizationLi" +
            "nkageRecord", ReplyAction="http://TELRANOR.JalnoDex.Services/FacilityServices/IFacilityService/ApproveOrganizationLi" +
            "nkageRecordResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(GeneralFault), Action="http://TELRANOR.JalnoDex.Services/FacilityServices/IFacilityService/ApproveOrganizationLi" +
            "nkageRecordGeneralFaultFault", Name="GeneralFault", Namespace="http://schemas.datacontract.org/2004/07/JalnoDexServices")]
        ApproveOrganizationLinkageResponse ApproveOrganizationLinkageRecord(ApproveOrganizationLinkageRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://TELRANOR.JalnoDex.Services/FacilityServices/IFacilityService/AddFacility", ReplyAction="http://TELRANOR.JalnoDex.Services/FacilityServices/IFacilityService/AddFacilityResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(GeneralFault), Action="http://TELRANOR.JalnoDex.Services/FacilityServices/IFacilityService/AddFacilityGeneralF" +
            "aultFault", Name="GeneralFault", Namespace="http://schemas.datacontract.org/2004/07/JalnoDexServices")]
        AddFacilityResponse AddFacility(AddFacilityRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://TELRANOR.JalnoDex.Services/FacilityServices/IFacilityService/GetParentFacilit" +
            "yList", ReplyAction="http://TELRANOR.JalnoDex.Services/FacilityServices/IFacilityService/GetParentFacilit" +
            "yListResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(GeneralFault), Action="http://TELRANOR.JalnoDex.Services/FacilityServices/IFacilityService/GetParentFacilit" +
            "yListGeneralFaultFault", Name="GeneralFault", Namespace="http://schemas.datacontract.org/2004/07/JalnoDexServices")]
        GetFacilityListResponse GetParentFacilityList(bool IncludeDeleted);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://TELRANOR.JalnoDex.Services/FacilityServices/IFacilityService/GetFacilityList", ReplyAction="http://TELRANOR.JalnoDex.Services/FacilityServices/IFacilityService/GetFacilityListResp" +
            "onse")]
        [System.ServiceModel.FaultContractAttribute(typeof(GeneralFault), Action="http://TELRANOR.JalnoDex.Services/FacilityServices/IFacilityService/GetFacilityListGener" +
            "alFaultFault", Name="GeneralFault", Namespace="http://schemas.datacontract.org/2004/07/JalnoDexServices")]
        GetFacilityListResponse GetFacilityList(bool IncludeDeleted);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://TELRANOR.JalnoDex.Services/FacilityServices/IFacilityService/GetFacilityListFo" +
            "rDevice", ReplyAction="http://TELRANOR.JalnoDex.Services/FacilityServices/IFacilityService/GetFacilityListFo" +
            "rDeviceResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(GeneralFault), Action="http://TELRANOR.JalnoDex.Services/FacilityServices/IFacilityService/GetFacilityListFo" +
            "rDeviceGeneralFaultFault", Name="GeneralFault", Namespace="http://schemas.datacontract.org/2004/07/JalnoDexServices")]
        GetFacilityListResponse GetFacilityListForDevice(GetFacilityListForDeviceRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://TELRANOR.JalnoDex.Services/FacilityServices/IFacilityService/GetFacilityByID", ReplyAction="http://TELRANOR.JalnoDex.Services/FacilityServices/IFacilityService/GetFacilityByIDResp" +
            "onse")]
        [System.ServiceModel.FaultContractAttribute(typeof(GeneralFault), Action="http://TELRANOR.JalnoDex.Services/FacilityServices/IFacilityService/GetFacilityByIDGener" +
            "alFaultFault", Name="GeneralFault", Namespace="http://schemas.datacontract.org/2004/07/JalnoDexServices")]
        GetFacilityDetailsResponse GetFacilityByID(GetFacilityDetailsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://TELRANOR.JalnoDex.Services/FacilityServices/IFacilityService/GetFacilityListFo" +
            "rOrganization", ReplyAction="http://TELRANOR.JalnoDex.Services/FacilityServices/IFacilityService/GetFacilityListFo" +
            "rOrganizationResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(GeneralFault), Action="http://TELRANOR.JalnoDex.Services/FacilityServices/IFacilityService/GetFacilityListFo" +
            "rOrganizationGeneralFaultFault", Name="GeneralFault", Namespace="http://schemas.datacontract.org/2004/07/JalnoDexServices")]
        GetFacilityListResponse GetFacilityListForOrganization(GetFacilityListForOrganizationRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://TELRANOR.JalnoDex.Services/FacilityServices/IFacilityService/GetHealthCareOrgani" +
            "zationLinkRecordByLinkID", ReplyAction="http://TELRANOR.JalnoDex.Services/FacilityServices/IFacilityService/GetHealthCareOrgani" +
            "zationLinkRecordByLinkIDResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(GeneralFault), Action="http://TELRANOR.JalnoDex.Services/FacilityServices/IFacilityService/GetHealthCareOrgani" +
            "zationLinkRecordByLinkIDGeneralFaultFault", Name="GeneralFault", Namespace="http://schemas.datacontract.org/2004/07/JalnoDexServices")]
        GetHealthCareOrganizationLinkageByLinkIDResponse GetHealthCareOrganizationLinkRecordByLinkID(string LinkID);
    }
}
