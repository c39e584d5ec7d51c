/*
 * Base for serial instrument channels that owns one IPP connection and a cached InstrumentInfo.
 * Each subclass supplies raw workers through the double-underscore abstract methods. The protected
 * overrides wrap those raw workers so the cache stays current: info requests go through a
 * cache-aware worker, and a license upload is followed by an info re-read.
 */
using System;

using Ion.Sdk.Ipp;

namespace Ion.Sdk.Ici.Communication
{
    internal abstract class SerialInstrumentChannelBase : InstrumentChannel, IConnectedChannel
    {
        private readonly IppConnection ippConnection;
        protected IppConnection IppConnection => ippConnection;

        IppConnection IConnectedChannel.GetIppConnection() => GetIppConnection();

        internal IppConnection GetIppConnection()
        {
            return IppConnection;
        }

        internal abstract IInstrumentChannelWorker<InstrumentInfo> __GetInstrumentInfo();
        protected override IInstrumentChannelWorker<InstrumentInfo> _GetInstrumentInfo( bool forceRefresh )
        {
            return new SerialGetInstrumentInfoWorker( IppConnection, this, forceRefresh );
        }

        internal abstract IInstrumentChannelWorker<bool> __UploadLicense( string licenseKey );
        protected override IInstrumentChannelWorker<bool> _UploadLicense( string licenseKey )
        {
            return new LicenseUploadAndRefreshWorker( IppConnection, licenseKey, this );
        }


#region Serial Instrument Information

        /// <summary>
        /// Shared cache that both wrapper workers read and write; it starts as whatever the
        /// constructor received, which may be null.
        /// </summary>
        internal InstrumentInfo InstrumentInfo { get; set; }

#endregion

#region IDisposable Support

        protected override void Dispose( bool disposing )
        {
            // The connection is disposed only while the base's disposed flag is unset and
            // disposing is true; base.Dispose runs in every case.
            if ( !disposed )
            {
                if ( disposing )
                {
                    ippConnection.Dispose();
                }
            }

            base.Dispose( disposing );
        }

#endregion

        internal SerialInstrumentChannelBase( IppConnection ippConnection, InstrumentInfo instrumentInfo )
        {
            this.ippConnection = ippConnection;
            InstrumentInfo = instrumentInfo;
        }
    }
}
