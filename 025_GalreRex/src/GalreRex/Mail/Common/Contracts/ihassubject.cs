namespace GalreRex.Mail.Common.Contracts;

public interface IHasSubject
{
	string Subject { get; }
}
