// Stands in for the mail server that takes the feedback mail: an SMTP server on localhost (the
// SmtpServer package) that records every message, as it was sent, as Received/NNNN_mail.eml.
using System.Buffers;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using SmtpServer;
using SmtpServer.Protocol;
using SmtpServer.Storage;

namespace Servers
{
    public partial class ServersStandIn
    {
        private CancellationTokenSource smtp_cancel;

        partial void Register_mail()
        {
            Starting += () =>
            {
                ISmtpServerOptions options = new SmtpServerOptionsBuilder().ServerName("localhost")
                    .Endpoint(e => e.Endpoint(new IPEndPoint(IPAddress.Loopback, Smtp_port))).Build();
                SmtpServer.ComponentModel.ServiceProvider services = new SmtpServer.ComponentModel.ServiceProvider();
                services.Add(new Mail_store(this));
                smtp_cancel = new CancellationTokenSource();
                _ = new SmtpServer.SmtpServer(options, services).StartAsync(smtp_cancel.Token);
            };
            Stopping += () => smtp_cancel?.Cancel();
        }

        private class Mail_store(ServersStandIn servers) : MessageStore
        {
            public override Task<SmtpResponse> SaveAsync(ISessionContext context, IMessageTransaction transaction, ReadOnlySequence<byte> buffer, CancellationToken cancellationToken)
            {
                servers.Record("mail.eml", buffer.ToArray());
                return Task.FromResult(SmtpResponse.Ok);
            }
        }
    }
}
