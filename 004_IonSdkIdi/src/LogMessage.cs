namespace Ion.Sdk.Idi
{
   using System.Threading.Tasks;
   using Ion.Sdk.Ici.Data.Log;
   using Ion.Sdk.Framework.Mapper;

   /// <summary>
   /// Represents an ID-object which is created with Session Management APIs-responses.
   /// </summary>
   public sealed class LogMessage : ILogMessage, IObjectInitializer<IciLogMessage>
   {
      #region Properties

      /// <summary>
      /// Gets or sets the Message type.
      /// </summary>
      public string Type { get; set; }

      /// <summary>
      /// Gets or sets the message text.
      /// </summary>
      public string Text { get; set; }
      #endregion Properties

      #region IObjectInitializer<IciLogMessage> Members

      IciLogMessage IObjectInitializer<IciLogMessage>.ToObject() =>
         Map<IdiContext>.From((object)this).To<IciLogMessage>();

      Task<IciLogMessage> IObjectInitializer<IciLogMessage>.ToObjectAsync() =>
         Task.FromResult(((IObjectInitializer<IciLogMessage>)this).ToObject());

      /// <filedoc>ccvs/csharp/textreplace/summary.log.iob/*</filedoc>
      object IObjectInitializer<IciLogMessage>.From(IciLogMessage source, params object[] context)
      {
         Map<IdiContext>.From((object)source).To(this);
         return this;
      }

      /// <filedoc>ccvs/csharp/textreplace/summary.log.iob/*</filedoc>
      Task<object> IObjectInitializer<IciLogMessage>.FromAsync(IciLogMessage source, params object[] context)
      {
         ((IObjectInitializer<IciLogMessage>)this).From(source);
         return Task.FromResult((object)this);
      }
      #endregion IObjectInitializer<IciLogMessage> Members
   }
}
