/*
 * Errors the engine raises. Each one carries an ExceptionDetails record holding the runtime type
 * name, a format string, the non-exception arguments and nested sub-errors; Message renders that
 * record and Detail serializes it into a detail XML node. Wrap turns any exception into an
 * SDPException, and AddWarning and SDPMultipleException.AddSuberror use it to collect other errors
 * under one parent. The one-line subclasses pass their own class name as the format, so their
 * Message is that name followed by their arguments. Detail is built on first read and then cached,
 * so sub-errors must be added before it is read.
 */
using System;
using System.Collections;
using System.Xml;
using Minonex.Lib.WVH;

namespace Minonex.WVH
{
	/// <summary>What went wrong, in a form that crosses the process boundary: a message id or text, its arguments and the errors under it.</summary>
	[Serializable]
	public class ExceptionDetails
	{
		/// <summary>
		/// Set by SDPException's constructors to GetType().Name, so a subclass records its own
		/// name, e.g. "UserDoesNotExistException", not "SDPException".
		/// </summary>
		public string Type;
		/// <summary>
		/// Message id or text: for the one-line subclasses it equals Type, and for a wrapped error
		/// it is the wrapped exception's Message.
		/// </summary>
		public string Format;
		/// <summary>
		/// Values printed after the format by ToString; the params constructor of SDPException
		/// removes any Exception from them first.
		/// </summary>
		public object[] Args;
		/// <summary>
		/// Records of the errors gathered under this one, filled by AddWarning and AddSuberror;
		/// created here so those can add without a null check. ToString does not include them.
		/// </summary>
		public ArrayList suberrors = new ArrayList();
		/// <summary>
		/// Set only by AddWarning, on the record it appends as a sub-error.
		/// </summary>
		public bool IsWarning;

		public ExceptionDetails() {}
		public ExceptionDetails(string type, string format, object[] args)
		{
			Type = type;
			Format = format;
			Args = args;
		}

		public override string ToString()
		{
			// Example: Format "UserDoesNotExistException" with Args {"bob", 5} gives
			// "UserDoesNotExistException: bob, 5"; null or empty Args gives Format alone, and a
			// null argument prints as empty text because Convert.ToString(object) returns "" for
			// null.
			return Args == null || Args.Length == 0 ? Format : Format + ": " + string.Join(", ", Array.ConvertAll(Args, a => Convert.ToString(a)));
		}
	}

	/// <summary>
	/// The engine's own errors. Exception arguments become the inner exception; the rest travel in
	/// ExcDetails, and Detail holds them serialized for the host to pass on.
	/// </summary>
	[Serializable]
	public class SDPException : Exception
	{
		/// <summary>
		/// The record that Message and Detail are built from; every constructor in this class sets
		/// it.
		/// </summary>
		public ExceptionDetails ExcDetails;
		/// <summary>
		/// Cache for Detail, excluded from serialization, so a serialized copy rebuilds it from
		/// ExcDetails on its first read.
		/// </summary>
		[NonSerialized] XmlNode detail;

		/// <summary>
		/// Format "SDPException" with an empty argument list, since no params values are passed.
		/// </summary>
		public SDPException() : this("SDPException") {}
		/// <summary>
		/// Inner runs before the body, so the first Exception found in args becomes InnerException;
		/// a null args array counts as no arguments.
		/// </summary>
		public SDPException(string format, params object[] args) : base(format, Inner(args))
		{
			// Args keeps only the non-exception values. Example: ("X", "site1", ioEx, sqlEx) gives
			// InnerException ioEx and Args {"site1"}, and sqlEx is kept in neither place.
			ExcDetails = new ExceptionDetails(GetType().Name, format, Array.FindAll(args ?? new object[0], a => !(a is Exception)));
		}
		/// <summary>
		/// With an explicit inner exception the args are stored unfiltered, so an Exception passed
		/// among them stays in Args and Message prints it.
		/// </summary>
		public SDPException(Exception inner, string format, params object[] args) : base(format, inner)
		{
			ExcDetails = new ExceptionDetails(GetType().Name, format, args ?? new object[0]);
		}
		/// <summary>
		/// Adopts a record as it is, so its Type is not reset to this class's name. details must
		/// not be null, because its Format is read for the base message.
		/// </summary>
		public SDPException(ExceptionDetails details) : base(details.Format)
		{
			ExcDetails = details;
		}

		static Exception Inner(object[] args)
		{
			// Null when args is null or holds no Exception.
			return args == null ? null : (Exception)Array.Find(args, a => a is Exception);
		}

		/// <summary>
		/// Message is ExcDetails.ToString(), so the arguments appear in the text; the base message
		/// is used only while ExcDetails is null.
		/// </summary>
		public override string Message { get { return ExcDetails == null ? base.Message : ExcDetails.ToString(); } }

		/// <summary>An SDPException as it is; any other error inside one that keeps its message.</summary>
		public static SDPException Wrap(Exception e)
		{
			// An SDPException comes back as the same object, not a copy. Any other exception
			// becomes an SDPWrapperException whose InnerException is e and whose format is
			// e.Message with no args, so the Message text matches and the Type is
			// "SDPWrapperException". e must not be null, since e.Message is read.
			return e as SDPException ?? new SDPWrapperException(e, e.Message);
		}

		public void AddWarning(Exception e)
		{
			// When e is an SDPException, Wrap returns e itself, so the warning flag below is set
			// on e's own ExcDetails object, which both exceptions then share.
			ExceptionDetails d = Wrap(e).ExcDetails;
			d.IsWarning = true;
			ExcDetails.suberrors.Add(d);
		}

		public bool HasSubExns()
		{
			// Warnings count too. Callers that want only real errors can tell them apart by
			// IsWarning on each entry.
			return ExcDetails.suberrors.Count > 0;
		}

		/// <summary>Fills Detail: &lt;detail&gt;&lt;ExceptionDetails&gt;serialized details&lt;/ExceptionDetails&gt;&lt;/detail&gt;.</summary>
		public virtual void PreSerialize()
		{
			// Builds a new document on each call, so calling again replaces the cached node with
			// one that reflects the current ExcDetails and its sub-errors.
			XmlDocument doc = new XmlDocument();
			detail = doc.CreateElement("detail");
			XmlElement body = doc.CreateElement("ExceptionDetails");
			// Setting InnerXml parses the formatter's text as XML, so it has to be a well-formed
			// fragment or an XmlException is thrown.
			body.InnerXml = MinonexFormatter.Serialize(ExcDetails);
			detail.AppendChild(body);
		}

		public XmlNode Detail
		{
			get
			{
				// Built on the first read only. Sub-errors added after that read are missing from
				// Detail until PreSerialize is called again.
				if (detail == null) PreSerialize();
				return detail;
			}
		}
	}

	[Serializable]
	public class SDPMultipleException : SDPException
	{
		/// <summary>
		/// Its own Message stays "SDPMultipleException", because ToString leaves out the collected
		/// suberrors.
		/// </summary>
		public SDPMultipleException() : base("SDPMultipleException") {}

		public void AddSuberror(Exception e)
		{
			// Unlike AddWarning it leaves IsWarning unset. A non-SDP error is added as a record
			// with Type "SDPWrapperException" and the error's message as its format.
			ExcDetails.suberrors.Add(Wrap(e).ExcDetails);
		}
	}

	[Serializable]
	public class SDPWrapperException : SDPException
	{
		/// <summary>
		/// Uses the explicit-inner constructor, so the wrapped exception is the InnerException,
		/// every arg is kept and Type is "SDPWrapperException".
		/// </summary>
		public SDPWrapperException(Exception inner, string format, params object[] args) : base(inner, format, args) {}
	}

	/// <summary>
	/// Each class in this list passes its own name as the format through the params constructor, so
	/// Type and Format match. For example, new UserDoesNotExistException("bob") has Message
	/// "UserDoesNotExistException: bob". An Exception argument becomes the inner exception instead
	/// of an argument.
	/// </summary>
	[Serializable] public class AddOrgErrorException : SDPException { public AddOrgErrorException(params object[] args) : base("AddOrgErrorException", args) {} }
	[Serializable] public class AddResellerErrorException : SDPException { public AddResellerErrorException(params object[] args) : base("AddResellerErrorException", args) {} }
	[Serializable] public class AddUserErrorException : SDPException { public AddUserErrorException(params object[] args) : base("AddUserErrorException", args) {} }
	[Serializable] public class AddingServiceNotPermittedException : SDPException { public AddingServiceNotPermittedException(params object[] args) : base("AddingServiceNotPermittedException", args) {} }
	[Serializable] public class BadUserPasswordException : SDPException { public BadUserPasswordException(params object[] args) : base("BadUserPasswordException", args) {} }
	[Serializable] public class BadUserPasswordLoginException : SDPException { public BadUserPasswordLoginException(params object[] args) : base("BadUserPasswordLoginException", args) {} }
	[Serializable] public class CannotAccessServicesException : SDPException { public CannotAccessServicesException(params object[] args) : base("CannotAccessServicesException", args) {} }
	[Serializable] public class CannotAddServiceToMainAdminException : SDPException { public CannotAddServiceToMainAdminException(params object[] args) : base("CannotAddServiceToMainAdminException", args) {} }
	[Serializable] public class CannotDeleteDefaultAdminException : SDPException { public CannotDeleteDefaultAdminException(params object[] args) : base("CannotDeleteDefaultAdminException", args) {} }
	[Serializable] public class ConflictingServiceException : SDPException { public ConflictingServiceException(params object[] args) : base("ConflictingServiceException", args) {} }
	[Serializable] public class DeletingServiceNotPermittedException : SDPException { public DeletingServiceNotPermittedException(params object[] args) : base("DeletingServiceNotPermittedException", args) {} }
	[Serializable] public class DuplicateOrgException : SDPException { public DuplicateOrgException(params object[] args) : base("DuplicateOrgException", args) {} }
	[Serializable] public class DuplicateResellerException : SDPException { public DuplicateResellerException(params object[] args) : base("DuplicateResellerException", args) {} }
	[Serializable] public class FailedByAdminAttributeException : SDPException { public FailedByAdminAttributeException(params object[] args) : base("FailedByAdminAttributeException", args) {} }
	[Serializable] public class ImportInProgressException : SDPException { public ImportInProgressException(params object[] args) : base("ImportInProgressException", args) {} }
	[Serializable] public class IncompatiblePluginVersionException : SDPException { public IncompatiblePluginVersionException(params object[] args) : base("IncompatiblePluginVersionException", args) {} }
	[Serializable] public class IncompatibleSystemServerVersionException : SDPException { public IncompatibleSystemServerVersionException(params object[] args) : base("IncompatibleSystemServerVersionException", args) {} }
	[Serializable] public class InternalErrorException : SDPException { public InternalErrorException(params object[] args) : base("InternalErrorException", args) {} }
	[Serializable] public class InvalidCSVRecordFormatException : SDPException { public InvalidCSVRecordFormatException(params object[] args) : base("InvalidCSVRecordFormatException", args) {} }
	[Serializable] public class InvalidOldPasswordException : SDPException { public InvalidOldPasswordException(params object[] args) : base("InvalidOldPasswordException", args) {} }
	[Serializable] public class InvalidRangeException : SDPException { public InvalidRangeException(params object[] args) : base("InvalidRangeException", args) {} }
	[Serializable] public class InvalidUsernameException : SDPException { public InvalidUsernameException(params object[] args) : base("InvalidUsernameException", args) {} }
	[Serializable] public class LicenseInvalidException : SDPException { public LicenseInvalidException(params object[] args) : base("LicenseInvalidException", args) {} }
	[Serializable] public class MailSendingException : SDPException { public MailSendingException(params object[] args) : base("MailSendingException", args) {} }
	[Serializable] public class MissingDependencyException : SDPException { public MissingDependencyException(params object[] args) : base("MissingDependencyException", args) {} }
	[Serializable] public class MustHaveComponentsException : SDPException { public MustHaveComponentsException(params object[] args) : base("MustHaveComponentsException", args) {} }
	[Serializable] public class NoStatisticRecordFoundException : SDPException { public NoStatisticRecordFoundException(params object[] args) : base("NoStatisticRecordFoundException", args) {} }
	[Serializable] public class OUDisabledException : SDPException { public OUDisabledException(params object[] args) : base("OUDisabledException", args) {} }
	[Serializable] public class ObjectAlreadyExistsException : SDPException { public ObjectAlreadyExistsException(params object[] args) : base("ObjectAlreadyExistsException", args) {} }
	[Serializable] public class OperationForbiddenException : SDPException { public OperationForbiddenException(params object[] args) : base("OperationForbiddenException", args) {} }
	[Serializable] public class OrgAccessForbiddenException : SDPException { public OrgAccessForbiddenException(params object[] args) : base("OrgAccessForbiddenException", args) {} }
	[Serializable] public class OrgAlreadyExistsException : SDPException { public OrgAlreadyExistsException(params object[] args) : base("OrgAlreadyExistsException", args) {} }
	[Serializable] public class OrgDoesNotExistException : SDPException { public OrgDoesNotExistException(params object[] args) : base("OrgDoesNotExistException", args) {} }
	[Serializable] public class OrganizationLoginDisabledException : SDPException { public OrganizationLoginDisabledException(params object[] args) : base("OrganizationLoginDisabledException", args) {} }
	[Serializable] public class PasswordRetrievalThresholdReachedException : SDPException { public PasswordRetrievalThresholdReachedException(params object[] args) : base("PasswordRetrievalThresholdReachedException", args) {} }
	[Serializable] public class PlanDisabledException : SDPException { public PlanDisabledException(params object[] args) : base("PlanDisabledException", args) {} }
	[Serializable] public class PluginAssemblyHandlerNotFoundException : SDPException { public PluginAssemblyHandlerNotFoundException(params object[] args) : base("PluginAssemblyHandlerNotFoundException", args) {} }
	[Serializable] public class PluginMissingException : SDPException { public PluginMissingException(params object[] args) : base("PluginMissingException", args) {} }
	[Serializable] public class ResellerAlreadyExistsException : SDPException { public ResellerAlreadyExistsException(params object[] args) : base("ResellerAlreadyExistsException", args) {} }
	[Serializable] public class ResourceNeedsCleanupException : SDPException { public ResourceNeedsCleanupException(params object[] args) : base("ResourceNeedsCleanupException", args) {} }
	[Serializable] public class ResourceStillHasSitesException : SDPException { public ResourceStillHasSitesException(params object[] args) : base("ResourceStillHasSitesException", args) {} }
	[Serializable] public class SecretQuestionAnswerNotSetException : SDPException { public SecretQuestionAnswerNotSetException(params object[] args) : base("SecretQuestionAnswerNotSetException", args) {} }
	[Serializable] public class ServerDoesNotExistException : SDPException { public ServerDoesNotExistException(params object[] args) : base("ServerDoesNotExistException", args) {} }
	[Serializable] public class ServiceAlreadyExistsException : SDPException { public ServiceAlreadyExistsException(params object[] args) : base("ServiceAlreadyExistsException", args) {} }
	[Serializable] public class ServiceChangePasswordException : SDPException { public ServiceChangePasswordException(params object[] args) : base("ServiceChangePasswordException", args) {} }
	[Serializable] public class ServiceComponentDisabledException : SDPException { public ServiceComponentDisabledException(params object[] args) : base("ServiceComponentDisabledException", args) {} }
	[Serializable] public class ServiceDestroyErrorException : SDPException { public ServiceDestroyErrorException(params object[] args) : base("ServiceDestroyErrorException", args) {} }
	[Serializable] public class ServiceDisabledException : SDPException { public ServiceDisabledException(params object[] args) : base("ServiceDisabledException", args) {} }
	[Serializable] public class ServiceDoesNotExistException : SDPException { public ServiceDoesNotExistException(params object[] args) : base("ServiceDoesNotExistException", args) {} }
	[Serializable] public class ServiceProvisionErrorException : SDPException { public ServiceProvisionErrorException(params object[] args) : base("ServiceProvisionErrorException", args) {} }
	[Serializable] public class ServiceUpdateErrorException : SDPException { public ServiceUpdateErrorException(params object[] args) : base("ServiceUpdateErrorException", args) {} }
	/// <summary>
	/// Its name, without the Exception suffix, is used as both format and Type exactly as written.
	/// </summary>
	[Serializable] public class SkinAddnDirs : SDPException { public SkinAddnDirs(params object[] args) : base("SkinAddnDirs", args) {} }
	[Serializable] public class SkinInvalidCSSFileException : SDPException { public SkinInvalidCSSFileException(params object[] args) : base("SkinInvalidCSSFileException", args) {} }
	[Serializable] public class SkinInvalidZipContentsException : SDPException { public SkinInvalidZipContentsException(params object[] args) : base("SkinInvalidZipContentsException", args) {} }
	[Serializable] public class SkinInvalidZipFileException : SDPException { public SkinInvalidZipFileException(params object[] args) : base("SkinInvalidZipFileException", args) {} }
	[Serializable] public class SkinIsDefaultException : SDPException { public SkinIsDefaultException(params object[] args) : base("SkinIsDefaultException", args) {} }
	[Serializable] public class SkinMissingIconsException : SDPException { public SkinMissingIconsException(params object[] args) : base("SkinMissingIconsException", args) {} }
	[Serializable] public class SkinMissingImagesException : SDPException { public SkinMissingImagesException(params object[] args) : base("SkinMissingImagesException", args) {} }
	[Serializable] public class SkinMissingReqdFilesException : SDPException { public SkinMissingReqdFilesException(params object[] args) : base("SkinMissingReqdFilesException", args) {} }
	[Serializable] public class SkinMoreFilesException : SDPException { public SkinMoreFilesException(params object[] args) : base("SkinMoreFilesException", args) {} }
	[Serializable] public class SkinOwnersCanDeleteException : SDPException { public SkinOwnersCanDeleteException(params object[] args) : base("SkinOwnersCanDeleteException", args) {} }
	[Serializable] public class SkinOwnersCanEditException : SDPException { public SkinOwnersCanEditException(params object[] args) : base("SkinOwnersCanEditException", args) {} }
	[Serializable] public class SkinSystemGeneratedException : SDPException { public SkinSystemGeneratedException(params object[] args) : base("SkinSystemGeneratedException", args) {} }
	[Serializable] public class SkinWithSameNameException : SDPException { public SkinWithSameNameException(params object[] args) : base("SkinWithSameNameException", args) {} }
	[Serializable] public class StyleSheetNotSpecifiedException : SDPException { public StyleSheetNotSpecifiedException(params object[] args) : base("StyleSheetNotSpecifiedException", args) {} }
	[Serializable] public class SubResellersForbiddenException : SDPException { public SubResellersForbiddenException(params object[] args) : base("SubResellersForbiddenException", args) {} }
	[Serializable] public class SvcMethodForbiddenException : SDPException { public SvcMethodForbiddenException(params object[] args) : base("SvcMethodForbiddenException", args) {} }
	[Serializable] public class SystemGeneratedSkinDeletionException : SDPException { public SystemGeneratedSkinDeletionException(params object[] args) : base("SystemGeneratedSkinDeletionException", args) {} }
	[Serializable] public class TriggerNotFoundException : SDPException { public TriggerNotFoundException(params object[] args) : base("TriggerNotFoundException", args) {} }
	[Serializable] public class UnableToDeleteEnabledServerException : SDPException { public UnableToDeleteEnabledServerException(params object[] args) : base("UnableToDeleteEnabledServerException", args) {} }
	[Serializable] public class UnableToDisableLastServerException : SDPException { public UnableToDisableLastServerException(params object[] args) : base("UnableToDisableLastServerException", args) {} }
	[Serializable] public class UnableToRebootEnabledServerException : SDPException { public UnableToRebootEnabledServerException(params object[] args) : base("UnableToRebootEnabledServerException", args) {} }
	[Serializable] public class UnableToRemoveResellerServiceOUHasQuotaException : SDPException { public UnableToRemoveResellerServiceOUHasQuotaException(params object[] args) : base("UnableToRemoveResellerServiceOUHasQuotaException", args) {} }
	[Serializable] public class UnauthorizedOperationException : SDPException { public UnauthorizedOperationException(params object[] args) : base("UnauthorizedOperationException", args) {} }
	[Serializable] public class UnknownSvcMethodException : SDPException { public UnknownSvcMethodException(params object[] args) : base("UnknownSvcMethodException", args) {} }
	[Serializable] public class UpdateOrgErrorException : SDPException { public UpdateOrgErrorException(params object[] args) : base("UpdateOrgErrorException", args) {} }
	[Serializable] public class UpdateUserErrorException : SDPException { public UpdateUserErrorException(params object[] args) : base("UpdateUserErrorException", args) {} }
	[Serializable] public class UsageCollectionForSiteFailedException : SDPException { public UsageCollectionForSiteFailedException(params object[] args) : base("UsageCollectionForSiteFailedException", args) {} }
	[Serializable] public class UserAccessForbiddenException : SDPException { public UserAccessForbiddenException(params object[] args) : base("UserAccessForbiddenException", args) {} }
	[Serializable] public class UserAlreadyExistsException : SDPException { public UserAlreadyExistsException(params object[] args) : base("UserAlreadyExistsException", args) {} }
	[Serializable] public class UserDoesNotExistException : SDPException { public UserDoesNotExistException(params object[] args) : base("UserDoesNotExistException", args) {} }
	[Serializable] public class UserLoginDisabledException : SDPException { public UserLoginDisabledException(params object[] args) : base("UserLoginDisabledException", args) {} }
	[Serializable] public class UserSuspendResumeForbiddenException : SDPException { public UserSuspendResumeForbiddenException(params object[] args) : base("UserSuspendResumeForbiddenException", args) {} }
	[Serializable] public class UsersListEmptyException : SDPException { public UsersListEmptyException(params object[] args) : base("UsersListEmptyException", args) {} }
	/// <summary>
	/// A new error type added to this list keeps the same one-line form: Serializable, deriving
	/// from SDPException, with its class name passed as the format so the message id matches the
	/// type.
	/// </summary>
	[Serializable] public class ZipNotSpecifiedException : SDPException { public ZipNotSpecifiedException(params object[] args) : base("ZipNotSpecifiedException", args) {} }
}
