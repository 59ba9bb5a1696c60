namespace eNetCommLib.TransactionServiceProxy {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://TELRANOR.JalnoDex.Services/TransactionServices/", ConfigurationName="TransactionServiceProxy.ITransactionService")]
    public interface ITransactionService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://TELRANOR.JalnoDex.Services/TransactionServices/ITransactionService/StartTransaction", ReplyAction="http://TELRANOR.JalnoDex.Services/TransactionServices/ITransactionService/StartTransactionRe" +
            "sponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(eNetCommLib.TransactionServiceProxy.GeneralFault), Action="http://TELRANOR.JalnoDex.Services/TransactionServices/ITransactionService/StartTransactionGene" +
            "ralFaultFault", Name="GeneralFault", Namespace="http://schemas.datacontract.org/2004/07/JalnoDexServices")]
        eNetCommLib.TransactionServiceProxy.StartTransactionResponse StartTransaction(eNetCommLib.TransactionServiceProxy.StartTransactionRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://TELRANOR.JalnoDex.Services/TransactionServices/ITransactionService/EndTransaction", ReplyAction="http://TELRANOR.JalnoDex.Services/TransactionServices/ITransactionService/EndTransactionRespo" +
            "nse")]
        [System.ServiceModel.FaultContractAttribute(typeof(eNetCommLib.TransactionServiceProxy.GeneralFault), Action="http://TELRANOR.JalnoDex.Services/TransactionServices/ITransactionService/EndTransactionGenera" +
            "lFaultFault", Name="GeneralFault", Namespace="http://schemas.datacontract.org/2004/07/JalnoDexServices")]
        eNetCommLib.TransactionServiceProxy.EndTransactionResponse EndTransaction(eNetCommLib.TransactionServiceProxy.EndTransactionRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://TELRANOR.JalnoDex.Services/TransactionServices/ITransactionService/SendTextMessageFor" +
            "Group", ReplyAction="http://TELRANOR.JalnoDex.Services/TransactionServices/ITransactionService/SendTextMessageFor" +
            "GroupResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(eNetCommLib.TransactionServiceProxy.GeneralFault), Action="http://TELRANOR.JalnoDex.Services/TransactionServices/ITransactionService/SendTextMessageFor" +
            "GroupGeneralFaultFault", Name="GeneralFault", Namespace="http://schemas.datacontract.org/2004/07/JalnoDexServices")]
        eNetCommLib.TransactionServiceProxy.SendTextMessageGroupResponse SendTextMessageForGroup(eNetCommLib.TransactionServiceProxy.SendTextMessageRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://TELRANOR.JalnoDex.Services/TransactionServices/ITransactionService/SendTextMessageFor" +
            "Facility", ReplyAction="http://TELRANOR.JalnoDex.Services/TransactionServices/ITransactionService/SendTextMessageFor" +
            "FacilityResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(eNetCommLib.TransactionServiceProxy.GeneralFault), Action="http://TELRANOR.JalnoDex.Services/TransactionServices/ITransactionService/SendTextMessageFor" +
            "FacilityGeneralFaultFault", Name="GeneralFault", Namespace="http://schemas.datacontract.org/2004/07/JalnoDexServices")]
        eNetCommLib.TransactionServiceProxy.SendTextTransactionForFacilityResponse SendTextMessageForFacility(eNetCommLib.TransactionServiceProxy.SendTextTransactionForFacilityRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://TELRANOR.JalnoDex.Services/TransactionServices/ITransactionService/SendTextMessageFor" +
            "Device", ReplyAction="http://TELRANOR.JalnoDex.Services/TransactionServices/ITransactionService/SendTextMessageFor" +
            "DeviceResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(eNetCommLib.TransactionServiceProxy.GeneralFault), Action="http://TELRANOR.JalnoDex.Services/TransactionServices/ITransactionService/SendTextMessageFor" +
            "DeviceGeneralFaultFault", Name="GeneralFault", Namespace="http://schemas.datacontract.org/2004/07/JalnoDexServices")]
        eNetCommLib.TransactionServiceProxy.SendTextMessageResponse SendTextMessageForDevice(eNetCommLib.TransactionServiceProxy.SendTextMessageRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://TELRANOR.JalnoDex.Services/TransactionServices/ITransactionService/GetPendingTransact" +
            "ionList", ReplyAction="http://TELRANOR.JalnoDex.Services/TransactionServices/ITransactionService/GetPendingTransact" +
            "ionListResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(eNetCommLib.TransactionServiceProxy.GeneralFault), Action="http://TELRANOR.JalnoDex.Services/TransactionServices/ITransactionService/GetPendingTransact" +
            "ionListGeneralFaultFault", Name="GeneralFault", Namespace="http://schemas.datacontract.org/2004/07/JalnoDexServices")]
        eNetCommLib.TransactionServiceProxy.GetPendingTransactionsListResponse GetPendingTransactionList(eNetCommLib.TransactionServiceProxy.GetPendingTransactionsListRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://TELRANOR.JalnoDex.Services/TransactionServices/ITransactionService/GetTextTransact" +
            "ionByID", ReplyAction="http://TELRANOR.JalnoDex.Services/TransactionServices/ITransactionService/GetTextTransact" +
            "ionByIDResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(eNetCommLib.TransactionServiceProxy.GeneralFault), Action="http://TELRANOR.JalnoDex.Services/TransactionServices/ITransactionService/GetTextTransact" +
            "ionByIDGeneralFaultFault", Name="GeneralFault", Namespace="http://schemas.datacontract.org/2004/07/JalnoDexServices")]
        eNetCommLib.TransactionServiceProxy.GetTextTransactionDetailsResponse GetTextTransactionByID(eNetCommLib.TransactionServiceProxy.GetTextTransactionDetailsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://TELRANOR.JalnoDex.Services/TransactionServices/ITransactionService/SetTransactionOpe" +
            "nStatus", ReplyAction="http://TELRANOR.JalnoDex.Services/TransactionServices/ITransactionService/SetTransactionOpe" +
            "nStatusResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(eNetCommLib.TransactionServiceProxy.GeneralFault), Action="http://TELRANOR.JalnoDex.Services/TransactionServices/ITransactionService/SetTransactionOpe" +
            "nStatusGeneralFaultFault", Name="GeneralFault", Namespace="http://schemas.datacontract.org/2004/07/JalnoDexServices")]
        eNetCommLib.TransactionServiceProxy.SetTransactionOpenStatusResponse SetTransactionOpenStatus(eNetCommLib.TransactionServiceProxy.SetTransactionOpenStatusRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://TELRANOR.JalnoDex.Services/TransactionServices/ITransactionService/SetTransactionRec" +
            "eivedStatus", ReplyAction="http://TELRANOR.JalnoDex.Services/TransactionServices/ITransactionService/SetTransactionRec" +
            "eivedStatusResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(eNetCommLib.TransactionServiceProxy.GeneralFault), Action="http://TELRANOR.JalnoDex.Services/TransactionServices/ITransactionService/SetTransactionRec" +
            "eivedStatusGeneralFaultFault", Name="GeneralFault", Namespace="http://schemas.datacontract.org/2004/07/JalnoDexServices")]
        eNetCommLib.TransactionServiceProxy.SetTransactionReceivedStatusResponse SetTransactionReceivedStatus(eNetCommLib.TransactionServiceProxy.SetTransactionReceivedStatusRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://TELRANOR.JalnoDex.Services/TransactionServices/ITransactionService/SetTransactionRev" +
            "iewedStatus", ReplyAction="http://TELRANOR.JalnoDex.Services/TransactionServices/ITransactionService/SetTransactionRev" +
            "iewedStatusResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(eNetCommLib.TransactionServiceProxy.GeneralFault), Action="http://TELRANOR.JalnoDex.Services/TransactionServices/ITransactionService/SetTransactionRev" +
            "iewedStatusGeneralFaultFault", Name="GeneralFault", Namespace="http://schemas.datacontract.org/2004/07/JalnoDexServices")]
        eNetCommLib.TransactionServiceProxy.SetTransactionReviewedStatusResponse SetTransactionReviewedStatus(eNetCommLib.TransactionServiceProxy.SetTransactionReviewedStatusRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://TELRANOR.JalnoDex.Services/TransactionServices/ITransactionService/SendFileTransact" +
            "ionForDevice", ReplyAction="http://TELRANOR.JalnoDex.Services/TransactionServices/ITransactionService/SendFileTransact" +
            "ionForDeviceResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(eNetCommLib.TransactionServiceProxy.GeneralFault), Action="http://TELRANOR.JalnoDex.Services/TransactionServices/ITransactionService/SendFileTransact" +
            "ionForDeviceGeneralFaultFault", Name="GeneralFault", Namespace="http://schemas.datacontract.org/2004/07/JalnoDexServices")]
        eNetCommLib.TransactionServiceProxy.SendFileTransactionResponse SendFileTransactionForDevice(eNetCommLib.TransactionServiceProxy.SendFileTransactionRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://TELRANOR.JalnoDex.Services/TransactionServices/ITransactionService/SendEncr" +
            "yptedFileTransactionForDevice", ReplyAction="http://TELRANOR.JalnoDex.Services/TransactionServices/ITransactionService/SendEncr" +
            "yptedFileTransactionForDeviceResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(eNetCommLib.TransactionServiceProxy.GeneralFault), Action="http://TELRANOR.JalnoDex.Services/TransactionServices/ITransactionService/SendEncr" +
            "yptedFileTransactionForDeviceGeneralFaultFault", Name="GeneralFault", Namespace="http://schemas.datacontract.org/2004/07/JalnoDexServices")]
        eNetCommLib.TransactionServiceProxy.SendFileTransactionResponse SendEncryptedFileTransactionForDevice(eNetCommLib.TransactionServiceProxy.SendFileTransactionRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://TELRANOR.JalnoDex.Services/TransactionServices/ITransactionService/SendFileTransact" +
            "ionForCFSDevice", ReplyAction="http://TELRANOR.JalnoDex.Services/TransactionServices/ITransactionService/SendFileTransact" +
            "ionForCFSDeviceResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(eNetCommLib.TransactionServiceProxy.GeneralFault), Action="http://TELRANOR.JalnoDex.Services/TransactionServices/ITransactionService/SendFileTransact" +
            "ionForCFSDeviceGeneralFaultFault", Name="GeneralFault", Namespace="http://schemas.datacontract.org/2004/07/JalnoDexServices")]
        eNetCommLib.TransactionServiceProxy.SendFileTransactionForCFSDeviceResponse SendFileTransactionForCFSDevice(eNetCommLib.TransactionServiceProxy.SendFileTransactionForCFSDeviceRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://TELRANOR.JalnoDex.Services/TransactionServices/ITransactionService/SendEncr" +
            "yptedFileTransactionForCFSDevice", ReplyAction="http://TELRANOR.JalnoDex.Services/TransactionServices/ITransactionService/SendEncr" +
            "yptedFileTransactionForCFSDeviceResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(eNetCommLib.TransactionServiceProxy.GeneralFault), Action="http://TELRANOR.JalnoDex.Services/TransactionServices/ITransactionService/SendEncr" +
            "yptedFileTransactionForCFSDeviceGeneralFaultFault", Name="GeneralFault", Namespace="http://schemas.datacontract.org/2004/07/JalnoDexServices")]
        eNetCommLib.TransactionServiceProxy.SendFileTransactionForCFSDeviceResponse SendEncryptedFileTransactionForCFSDevice(eNetCommLib.TransactionServiceProxy.SendFileTransactionForCFSDeviceRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://TELRANOR.JalnoDex.Services/TransactionServices/ITransactionService/SendFileTransact" +
            "ionForGroup", ReplyAction="http://TELRANOR.JalnoDex.Services/TransactionServices/ITransactionService/SendFileTransact" +
            "ionForGroupResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(eNetCommLib.TransactionServiceProxy.GeneralFault), Action="http://TELRANOR.JalnoDex.Services/TransactionServices/ITransactionService/SendFileTransact" +
            "ionForGroupGeneralFaultFault", Name="GeneralFault", Namespace="http://schemas.datacontract.org/2004/07/JalnoDexServices")]
        eNetCommLib.TransactionServiceProxy.SendFileTransactionForGroupResponse SendFileTransactionForGroup(eNetCommLib.TransactionServiceProxy.SendFileTransactionRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://TELRANOR.JalnoDex.Services/TransactionServices/ITransactionService/SendFileTransact" +
            "ionForFacility", ReplyAction="http://TELRANOR.JalnoDex.Services/TransactionServices/ITransactionService/SendFileTransact" +
            "ionForFacilityResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(eNetCommLib.TransactionServiceProxy.GeneralFault), Action="http://TELRANOR.JalnoDex.Services/TransactionServices/ITransactionService/SendFileTransact" +
            "ionForFacilityGeneralFaultFault", Name="GeneralFault", Namespace="http://schemas.datacontract.org/2004/07/JalnoDexServices")]
        eNetCommLib.TransactionServiceProxy.SendFileTransactionForFacilityResponse SendFileTransactionForFacility(eNetCommLib.TransactionServiceProxy.SendFileTransactionForFacilityRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://TELRANOR.JalnoDex.Services/TransactionServices/ITransactionService/SendFileTransact" +
            "ionForDeviceList", ReplyAction="http://TELRANOR.JalnoDex.Services/TransactionServices/ITransactionService/SendFileTransact" +
            "ionForDeviceListResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(eNetCommLib.TransactionServiceProxy.GeneralFault), Action="http://TELRANOR.JalnoDex.Services/TransactionServices/ITransactionService/SendFileTransact" +
            "ionForDeviceListGeneralFaultFault", Name="GeneralFault", Namespace="http://schemas.datacontract.org/2004/07/JalnoDexServices")]
        eNetCommLib.TransactionServiceProxy.SendFileTransactionToDeviceListResponse SendFileTransactionForDeviceList(eNetCommLib.TransactionServiceProxy.SendFileTransactionToDeviceListRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://TELRANOR.JalnoDex.Services/TransactionServices/ITransactionService/GetFileTransa" +
            "ctionByID", ReplyAction="http://TELRANOR.JalnoDex.Services/TransactionServices/ITransactionService/GetFileTransa" +
            "ctionByIDResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(eNetCommLib.TransactionServiceProxy.GeneralFault), Action="http://TELRANOR.JalnoDex.Services/TransactionServices/ITransactionService/GetFileTransa" +
            "ctionByIDGeneralFaultFault", Name="GeneralFault", Namespace="http://schemas.datacontract.org/2004/07/JalnoDexServices")]
        eNetCommLib.TransactionServiceProxy.GetFileTransactionDetailsResponse GetFileTransactionByID(eNetCommLib.TransactionServiceProxy.GetFileTransactionDetailsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://TELRANOR.JalnoDex.Services/TransactionServices/ITransactionService/GetEncrypte" +
            "dFileTransactionByID", ReplyAction="http://TELRANOR.JalnoDex.Services/TransactionServices/ITransactionService/GetEncrypte" +
            "dFileTransactionByIDResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(eNetCommLib.TransactionServiceProxy.GeneralFault), Action="http://TELRANOR.JalnoDex.Services/TransactionServices/ITransactionService/GetEncrypte" +
            "dFileTransactionByIDGeneralFaultFault", Name="GeneralFault", Namespace="http://schemas.datacontract.org/2004/07/JalnoDexServices")]
        eNetCommLib.TransactionServiceProxy.GetFileTransactionDetailsResponse GetEncryptedFileTransactionByID(eNetCommLib.TransactionServiceProxy.GetFileTransactionDetailsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://TELRANOR.JalnoDex.Services/TransactionServices/ITransactionService/GetCFSFileT" +
            "ransactionByID", ReplyAction="http://TELRANOR.JalnoDex.Services/TransactionServices/ITransactionService/GetCFSFileT" +
            "ransactionByIDResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(eNetCommLib.TransactionServiceProxy.GeneralFault), Action="http://TELRANOR.JalnoDex.Services/TransactionServices/ITransactionService/GetCFSFileT" +
            "ransactionByIDGeneralFaultFault", Name="GeneralFault", Namespace="http://schemas.datacontract.org/2004/07/JalnoDexServices")]
        eNetCommLib.TransactionServiceProxy.GetCFSFileTransactionDetailsResponse GetCFSFileTransactionByID(eNetCommLib.TransactionServiceProxy.GetCFSFileTransactionDetailsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://TELRANOR.JalnoDex.Services/TransactionServices/ITransactionService/GetEncrypte" +
            "dCFSFileTransactionByID", ReplyAction="http://TELRANOR.JalnoDex.Services/TransactionServices/ITransactionService/GetEncrypte" +
            "dCFSFileTransactionByIDResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(eNetCommLib.TransactionServiceProxy.GeneralFault), Action="http://TELRANOR.JalnoDex.Services/TransactionServices/ITransactionService/GetEncrypte" +
            "dCFSFileTransactionByIDGeneralFaultFault", Name="GeneralFault", Namespace="http://schemas.datacontract.org/2004/07/JalnoDexServices")]
        eNetCommLib.TransactionServiceProxy.GetCFSFileTransactionDetailsResponse GetEncryptedCFSFileTransactionByID(eNetCommLib.TransactionServiceProxy.GetCFSFileTransactionDetailsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://TELRANOR.JalnoDex.Services/TransactionServices/ITransactionService/SendGeneralT" +
            "ransaction", ReplyAction="http://TELRANOR.JalnoDex.Services/TransactionServices/ITransactionService/SendGeneralT" +
            "ransactionResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(eNetCommLib.TransactionServiceProxy.GeneralFault), Action="http://TELRANOR.JalnoDex.Services/TransactionServices/ITransactionService/SendGeneralT" +
            "ransactionGeneralFaultFault", Name="GeneralFault", Namespace="http://schemas.datacontract.org/2004/07/JalnoDexServices")]
        eNetCommLib.TransactionServiceProxy.SendFileGeneralTransactionResponse SendGeneralTransaction(eNetCommLib.TransactionServiceProxy.SendFileGeneralTransactionRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://TELRANOR.JalnoDex.Services/TransactionServices/ITransactionService/GetTransac" +
            "tionStatisticsByID", ReplyAction="http://TELRANOR.JalnoDex.Services/TransactionServices/ITransactionService/GetTransac" +
            "tionStatisticsByIDResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(eNetCommLib.TransactionServiceProxy.GeneralFault), Action="http://TELRANOR.JalnoDex.Services/TransactionServices/ITransactionService/GetTransac" +
            "tionStatisticsByIDGeneralFaultFault", Name="GeneralFault", Namespace="http://schemas.datacontract.org/2004/07/JalnoDexServices")]
        eNetCommLib.TransactionServiceProxy.GetTransactionStatisticsByIDResponse GetTransactionStatisticsByID(eNetCommLib.TransactionServiceProxy.GetTransactionStatisticsByIDRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://TELRANOR.JalnoDex.Services/TransactionServices/ITransactionService/InsertFormTempl" +
            "ate", ReplyAction="http://TELRANOR.JalnoDex.Services/TransactionServices/ITransactionService/InsertFormTempl" +
            "ateResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(eNetCommLib.TransactionServiceProxy.GeneralFault), Action="http://TELRANOR.JalnoDex.Services/TransactionServices/ITransactionService/InsertFormTempl" +
            "ateGeneralFaultFault", Name="GeneralFault", Namespace="http://schemas.datacontract.org/2004/07/JalnoDexServices")]
        eNetCommLib.TransactionServiceProxy.InsertFormTemplateResponse InsertFormTemplate(eNetCommLib.TransactionServiceProxy.InsertFormTemplateRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://TELRANOR.JalnoDex.Services/TransactionServices/ITransactionService/GetFormTemplat" +
            "es", ReplyAction="http://TELRANOR.JalnoDex.Services/TransactionServices/ITransactionService/GetFormTemplat" +
            "esResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(eNetCommLib.TransactionServiceProxy.GeneralFault), Action="http://TELRANOR.JalnoDex.Services/TransactionServices/ITransactionService/GetFormTemplat" +
            "esGeneralFaultFault", Name="GeneralFault", Namespace="http://schemas.datacontract.org/2004/07/JalnoDexServices")]
        eNetCommLib.TransactionServiceProxy.GetFormTemplateListResponse GetFormTemplates();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://TELRANOR.JalnoDex.Services/TransactionServices/ITransactionService/GetFormTemplat" +
            "eByID", ReplyAction="http://TELRANOR.JalnoDex.Services/TransactionServices/ITransactionService/GetFormTemplat" +
            "eByIDResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(eNetCommLib.TransactionServiceProxy.GeneralFault), Action="http://TELRANOR.JalnoDex.Services/TransactionServices/ITransactionService/GetFormTemplat" +
            "eByIDGeneralFaultFault", Name="GeneralFault", Namespace="http://schemas.datacontract.org/2004/07/JalnoDexServices")]
        eNetCommLib.TransactionServiceProxy.GetFormTemplateListResponse GetFormTemplateByID(eNetCommLib.TransactionServiceProxy.GetFormTemplateByIDRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://TELRANOR.JalnoDex.Services/TransactionServices/ITransactionService/StartConversatio" +
            "n", ReplyAction="http://TELRANOR.JalnoDex.Services/TransactionServices/ITransactionService/StartConversatio" +
            "nResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(eNetCommLib.TransactionServiceProxy.GeneralFault), Action="http://TELRANOR.JalnoDex.Services/TransactionServices/ITransactionService/StartConversatio" +
            "nGeneralFaultFault", Name="GeneralFault", Namespace="http://schemas.datacontract.org/2004/07/JalnoDexServices")]
        eNetCommLib.TransactionServiceProxy.StartConversationResponse StartConversation(eNetCommLib.TransactionServiceProxy.StartConversationRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://TELRANOR.JalnoDex.Services/TransactionServices/ITransactionService/GetConversati" +
            "onsSentBySender", ReplyAction="http://TELRANOR.JalnoDex.Services/TransactionServices/ITransactionService/GetConversati" +
            "onsSentBySenderResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(eNetCommLib.TransactionServiceProxy.GeneralFault), Action="http://TELRANOR.JalnoDex.Services/TransactionServices/ITransactionService/GetConversati" +
            "onsSentBySenderGeneralFaultFault", Name="GeneralFault", Namespace="http://schemas.datacontract.org/2004/07/JalnoDexServices")]
        eNetCommLib.TransactionServiceProxy.GetConversationsSentBySenderResponse GetConversationsSentBySender(eNetCommLib.TransactionServiceProxy.GetConversationsSentBySenderRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://TELRANOR.JalnoDex.Services/TransactionServices/ITransactionService/GetConversati" +
            "onsReceivedByReceiver", ReplyAction="http://TELRANOR.JalnoDex.Services/TransactionServices/ITransactionService/GetConversati" +
            "onsReceivedByReceiverResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(eNetCommLib.TransactionServiceProxy.GeneralFault), Action="http://TELRANOR.JalnoDex.Services/TransactionServices/ITransactionService/GetConversati" +
            "onsReceivedByReceiverGeneralFaultFault", Name="GeneralFault", Namespace="http://schemas.datacontract.org/2004/07/JalnoDexServices")]
        eNetCommLib.TransactionServiceProxy.GetConversationsReceivedByReceiverResponse GetConversationsReceivedByReceiver(eNetCommLib.TransactionServiceProxy.GetConversationsReceivedByReceiverRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://TELRANOR.JalnoDex.Services/TransactionServices/ITransactionService/SendMMSTransac" +
            "tionForDevice", ReplyAction="http://TELRANOR.JalnoDex.Services/TransactionServices/ITransactionService/SendMMSTransac" +
            "tionForDeviceResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(eNetCommLib.TransactionServiceProxy.GeneralFault), Action="http://TELRANOR.JalnoDex.Services/TransactionServices/ITransactionService/SendMMSTransac" +
            "tionForDeviceGeneralFaultFault", Name="GeneralFault", Namespace="http://schemas.datacontract.org/2004/07/JalnoDexServices")]
        eNetCommLib.TransactionServiceProxy.SendFileTransactionResponse SendMMSTransactionForDevice(eNetCommLib.TransactionServiceProxy.SendFileTransactionForMMSDeviceRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://TELRANOR.JalnoDex.Services/TransactionServices/ITransactionService/SendTextSMSMe" +
            "ssageUsingMessageMediaAPI", ReplyAction="http://TELRANOR.JalnoDex.Services/TransactionServices/ITransactionService/SendTextSMSMe" +
            "ssageUsingMessageMediaAPIResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(eNetCommLib.TransactionServiceProxy.GeneralFault), Action="http://TELRANOR.JalnoDex.Services/TransactionServices/ITransactionService/SendTextSMSMe" +
            "ssageUsingMessageMediaAPIGeneralFaultFault", Name="GeneralFault", Namespace="http://schemas.datacontract.org/2004/07/JalnoDexServices")]
        eNetCommLib.TransactionServiceProxy.SendTextMessageResponse SendTextSMSMessageUsingMessageMediaAPI(eNetCommLib.TransactionServiceProxy.SendTextMessageRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://TELRANOR.JalnoDex.Services/TransactionServices/ITransactionService/SendEmailMess" +
            "age", ReplyAction="http://TELRANOR.JalnoDex.Services/TransactionServices/ITransactionService/SendEmailMess" +
            "ageResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(eNetCommLib.TransactionServiceProxy.GeneralFault), Action="http://TELRANOR.JalnoDex.Services/TransactionServices/ITransactionService/SendEmailMess" +
            "ageGeneralFaultFault", Name="GeneralFault", Namespace="http://schemas.datacontract.org/2004/07/JalnoDexServices")]
        eNetCommLib.TransactionServiceProxy.SendEmailMessageResponse SendEmailMessage(eNetCommLib.TransactionServiceProxy.SendEmailMessageRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://TELRANOR.JalnoDex.Services/TransactionServices/ITransactionService/SendTextAndFi" +
            "lesTransactionToDevices", ReplyAction="http://TELRANOR.JalnoDex.Services/TransactionServices/ITransactionService/SendTextAndFi" +
            "lesTransactionToDevicesResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(eNetCommLib.TransactionServiceProxy.GeneralFault), Action="http://TELRANOR.JalnoDex.Services/TransactionServices/ITransactionService/SendTextAndFi" +
            "lesTransactionToDevicesGeneralFaultFault", Name="GeneralFault", Namespace="http://schemas.datacontract.org/2004/07/JalnoDexServices")]
        eNetCommLib.TransactionServiceProxy.SendTextAndFilesTransactionToDevicesResponse SendTextAndFilesTransactionToDevices(eNetCommLib.TransactionServiceProxy.SendTextAndFilesTransactionToDevicesRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://TELRANOR.JalnoDex.Services/TransactionServices/ITransactionService/SendEncrypte" +
            "dTextAndFilesTransactionToDevices", ReplyAction="http://TELRANOR.JalnoDex.Services/TransactionServices/ITransactionService/SendEncrypte" +
            "dTextAndFilesTransactionToDevicesResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(eNetCommLib.TransactionServiceProxy.GeneralFault), Action="http://TELRANOR.JalnoDex.Services/TransactionServices/ITransactionService/SendEncrypte" +
            "dTextAndFilesTransactionToDevicesGeneralFaultFault", Name="GeneralFault", Namespace="http://schemas.datacontract.org/2004/07/JalnoDexServices")]
        eNetCommLib.TransactionServiceProxy.SendTextAndFilesTransactionToDevicesResponse SendEncryptedTextAndFilesTransactionToDevices(eNetCommLib.TransactionServiceProxy.SendTextAndFilesTransactionToDevicesRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://TELRANOR.JalnoDex.Services/TransactionServices/ITransactionService/SendEmailTran" +
            "sactionToDevice", ReplyAction="http://TELRANOR.JalnoDex.Services/TransactionServices/ITransactionService/SendEmailTran" +
            "sactionToDeviceResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(eNetCommLib.TransactionServiceProxy.GeneralFault), Action="http://TELRANOR.JalnoDex.Services/TransactionServices/ITransactionService/SendEmailTran" +
            "sactionToDeviceGeneralFaultFault", Name="GeneralFault", Namespace="http://schemas.datacontract.org/2004/07/JalnoDexServices")]
        eNetCommLib.TransactionServiceProxy.SendTextAndFilesTransactionToDeviceResponse SendEmailTransactionToDevice(eNetCommLib.TransactionServiceProxy.SendTextAndFilesTransactionToDeviceRequest request, string subject, string transactionID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://TELRANOR.JalnoDex.Services/TransactionServices/ITransactionService/SendEncrypte" +
            "dEmailTransactionToDevice", ReplyAction="http://TELRANOR.JalnoDex.Services/TransactionServices/ITransactionService/SendEncrypte" +
            "dEmailTransactionToDeviceResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(eNetCommLib.TransactionServiceProxy.GeneralFault), Action="http://TELRANOR.JalnoDex.Services/TransactionServices/ITransactionService/SendEncrypte" +
            "dEmailTransactionToDeviceGeneralFaultFault", Name="GeneralFault", Namespace="http://schemas.datacontract.org/2004/07/JalnoDexServices")]
        eNetCommLib.TransactionServiceProxy.SendTextAndFilesTransactionToDeviceResponse SendEncryptedEmailTransactionToDevice(eNetCommLib.TransactionServiceProxy.SendTextAndFilesTransactionToDeviceRequest request, string subject, string transactionID);
    }
}
