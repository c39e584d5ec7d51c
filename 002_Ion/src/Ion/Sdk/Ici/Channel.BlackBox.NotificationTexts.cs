/*
 * Holds the message text used by BlackBox notifications and sets up the default answers for
 * BlackBox questions. Notification keeps two static tables, keyed by the same integer message
 * codes: one of short captions and one of longer Italian detail texts. Question is a request built
 * from an ask message, a channel task source and a worker, and it offers Yes and No as its
 * answers. The tables are created once and shared by every Notification instance. The Question
 * constructor is internal, so only code in the same assembly can create one.
 */
using System.Collections.Generic;

namespace Ion.Sdk.Ici
{
    public static partial class Channel
    {
        public static partial class BlackBox
        {
            /// <summary>
            /// The base class for all message types that appear on the BlackBox channel.
            /// </summary>
            public abstract partial class Message: IMessage
            {
                /// <summary>
                /// This request does not have to be answered.
                /// </summary>
                public partial class Notification: Request
                {
                    #region Internal messages captions
                    /// <summary>
                    /// Caption table, keyed by message code. All 46 entries here hold the same
                    /// string, so the caption does not tell one code from another; the matching
                    /// entry in texts does. The keys are 1–5, 7–9, 11, 12, 16, 18–42 and 44–53,
                    /// which is exactly the key set of texts. Codes 6, 10, 13–15 and 17 have no
                    /// entry, and neither has 43 or any code outside 1–53. For those codes the
                    /// Dictionary indexer throws KeyNotFoundException and TryGetValue returns
                    /// false. A new code needs an entry in both tables so that they stay in step.
                    /// </summary>
                    private static readonly Dictionary<int, string> captions = new Dictionary<int, string>()
                    {
                        { 1, $"Oggetto ponderale assente" },
                        { 2, $"Oggetto ponderale assente" },
                        { 3, $"Oggetto ponderale assente" },
                        { 4, $"Oggetto ponderale assente" },
                        { 5, $"Oggetto ponderale assente" },
                        { 7, $"Oggetto ponderale assente" },
                        { 8, $"Oggetto ponderale assente" },
                        { 9, $"Oggetto ponderale assente" },
                        { 11, $"Oggetto ponderale assente" },
                        { 12, $"Oggetto ponderale assente" },
                        { 16, $"Oggetto ponderale assente" },
                        { 18, $"Oggetto ponderale assente" },
                        { 19, $"Oggetto ponderale assente" },
                        { 20, $"Oggetto ponderale assente" },
                        { 21, $"Oggetto ponderale assente" },
                        { 22, $"Oggetto ponderale assente" },
                        { 23, $"Oggetto ponderale assente" },
                        { 24, $"Oggetto ponderale assente" },
                        { 25, $"Oggetto ponderale assente" },
                        { 26, $"Oggetto ponderale assente" },
                        { 27, $"Oggetto ponderale assente" },
                        { 28, $"Oggetto ponderale assente" },
                        { 29, $"Oggetto ponderale assente" },
                        { 30, $"Oggetto ponderale assente" },
                        { 31, $"Oggetto ponderale assente" },
                        { 32, $"Oggetto ponderale assente" },
                        { 33, $"Oggetto ponderale assente" },
                        { 34, $"Oggetto ponderale assente" },
                        { 35, $"Oggetto ponderale assente" },
                        { 36, $"Oggetto ponderale assente" },
                        { 37, $"Oggetto ponderale assente" },
                        { 38, $"Oggetto ponderale assente" },
                        { 39, $"Oggetto ponderale assente" },
                        { 40, $"Oggetto ponderale assente" },
                        { 41, $"Oggetto ponderale assente" },
                        { 42, $"Oggetto ponderale assente" },
                        { 44, $"Oggetto ponderale assente" },
                        { 45, $"Oggetto ponderale assente" },
                        { 46, $"Oggetto ponderale assente" },
                        { 47, $"Oggetto ponderale assente" },
                        { 48, $"Oggetto ponderale assente" },
                        { 49, $"Oggetto ponderale assente" },
                        { 50, $"Oggetto ponderale assente" },
                        { 51, $"Oggetto ponderale assente" },
                        { 52, $"Oggetto ponderale assente" },
                        { 53, $"Oggetto ponderale assente" }
                    };
                    /// <summary>
                    /// Detail text table, keyed by the same codes as captions. Each code has its
                    /// own Italian sentence. For example, code 30 and code 29 give different texts,
                    /// but both give the same caption. Every literal carries the $ prefix but has
                    /// no placeholders, so each text is a fixed string and nothing is filled in
                    /// when it is read. As with captions, looking up a code that has no entry, such
                    /// as 43, throws with the indexer or returns false with TryGetValue.
                    /// </summary>
                    private static readonly Dictionary<int, string> texts = new Dictionary<int, string>()
                    {
                        { 1, $"E' stata inserita una tara superiore a quella abilitata." },
                        { 2, $"E' necessario identificare ancora 1 collo dell'unità di carico." },
                        { 3, $"E' necessario identificare ancora 1 collo dell'unità di carico. Un collo di tale unità di carico non viene identificato." },
                        { 4, $"Il collo in attesa di identificazione non è stato identificato." },
                        { 5, $"Necessario posizionamento manuale." },
                        { 7, $"La lavorazione richiesta è scaduta." },
                        { 8, $"Non è stato possibile identificare l'articolo: necessario intervento manuale dell'operatore sulla macchina di ribaltamento (R1)." },
                        { 9, $"Rilevato scarto altezza galletto." },
                        { 11, $"Incongruenza dimensioni rilevate." },
                        { 12, $"Nessun collo atteso dalla macchina." },
                        { 16, $"Lo smarginatore ha rilevato un quantitativo di supporto di prodotto su nastro maggiore del consentito." },
                        { 18, $"Rilevato di fronte uno scalino incompatibile con pallet base." },
                        { 19, $"Rilevato di fronte un materasso schiacciato tra pallet base e collo." },
                        { 20, $"Rilevato laterale uno scalino incompatibile con pallet base." },
                        { 21, $"Rilevata dimensione di un collo ignota." },
                        { 22, $"Rilevata incongruenza di un'etichetta con il collo." },
                        { 23, $"Rilevato tamponamento tra colli durante la misurazione della compressione." },
                        { 24, $"Rilevata dimensione superiore all' ingombro macchina." },
                        { 25, $"Rilevato incastro tra nastro trasportatore e pallet." },
                        { 26, $"Rilevato collo troppo basso nelle dimensioni." },
                        { 27, $"Erroneo riconoscimento di un collo." },
                        { 28, $"Rilevata incongruenza delle dimensioni dei colli rispetto alle attese." },
                        { 29, $"Superato sbilanciamento massimo." },
                        { 30, $"Superato peso massimo del pallet caricato." },
                        { 31, $"Rilevata dimensione di base superiore a quella del pallet (occorre un posizionamento manuale)." },
                        { 32, $"Rilevata misurazione di lunghezza errata." },
                        { 33, $"Rilevata misurazione di altezza errata." },
                        { 34, $"Rilevata misurazione di profondità errata." },
                        { 35, $"Rilevata non conformità." },
                        { 36, $"Nessuna unità di carico attesa." },
                        { 37, $"Unità di carico già attiva (proseguire il carico o spostarla)." },
                        { 38, $"Il forklift corrente è in pausa." },
                        { 39, $"Rilevato ritardo nell'esecuzione del job." },
                        { 40, $"Rilevati oggetti non previsti." },
                        { 41, $"Rilevato allineamento errato a fine corsa." },
                        { 42, $"Rilevato eccesso di corsa." },
                        { 44, $"Cancellare?" },
                        { 45, $"Impossibile cancellare. Job attivo." },
                        { 46, $"Non è stato possibile identificare l'articolo: intervento manuale su A04." },
                        { 47, $"Il vaccum non ha raggiunto la pressione desiderata." },
                        { 48, $"Prodotto in uscita dalla camera di veicolazione." },
                        { 49, $"Rilevata elevata distanza tra i colli." },
                        { 50, $"Bizona su aspiracolli." },
                        { 51, $"Non sono stati inseriti i dati necessari, completare il caricamento articolo." },
                        { 52, $"Rilevato articolo ignoto." },
                        { 53, $"Richiesta rilavorazione collo." }
                    };
                    #endregion
                }
                /// <summary>
                /// This request has to be answered.
                /// </summary>
                public partial class Question : Request
                {
                    /// <summary>
                    /// The ask message, channel task source and worker go unchanged to the Request
                    /// base constructor. That constructor runs before this body, so anything
                    /// Request sets up, including AvailableResponses if it builds it, exists before
                    /// the answers are added. A Question therefore always starts with the same pair
                    /// of answers, whatever the ask message holds.
                    /// </summary>
                    internal Question (BlackBoxAskMessage message, IBlackBoxChannelTaskSource channel, IBlackBoxWorker worker)
                        : base(message, channel, worker)
                    {
                        // Adds Yes and then No after whatever the base constructor already put in
                        // AvailableResponses, so Yes comes before No in that collection. Both
                        // answers are fixed here and do not depend on the message. This is what
                        // separates a Question from a Notification, which according to its summary
                        // needs no answer.
                        AvailableResponses.AddRange(new BlackBoxMessageButtons[] { BlackBoxMessageButtons.Yes, BlackBoxMessageButtons.No});
                    }
                }
            }
        }
    }
}
