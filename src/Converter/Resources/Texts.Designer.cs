namespace Quanotra.Pain.Converter.Resources {
    using System;
    
    
    /// <summary>
    ///   Une classe de ressource fortement typée pour la recherche des chaînes d'origine etc.
    /// </summary>
    // Cette classe a été générée automatiquement par la classe StronglyTypedResourceBuilder
    // à l'aide d'un outil, tel que ResGen ou Visual Studio.
    // Pour ajouter ou supprimer un membre, modifiez votre fichier .ResX, puis réexécutez ResGen
    // avec l'option /str ou régénérez votre projet VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Texts {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Texts() {
        }
        
        /// <summary>
        ///   Retourne l'instance de ResourceManager mise en cache utilisée par cette classe.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Quanotra.Pain.Converter.Resources.Texts", typeof(Texts).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Remplace la propriété CurrentUICulture du thread actuel pour toutes les
        ///   recherches de ressources à l'aide de cette classe de ressource fortement typée.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Erreur, problème de conversion des données.
        /// </summary>
        internal static string ErrorDataConversion {
            get {
                return ResourceManager.GetString("ErrorDataConversion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Erreur, le fichier d&apos;entrée n&apos;existe pas.
        /// </summary>
        internal static string ErrorInputFileDoesNotExists {
            get {
                return ResourceManager.GetString("ErrorInputFileDoesNotExists", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Erreur, il n&apos;a pas été possible de générer le journal.
        /// </summary>
        internal static string ErrorLogFailure {
            get {
                return ResourceManager.GetString("ErrorLogFailure", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Erreur apparue lors de la conversion.
        /// </summary>
        internal static string ErrorOccured {
            get {
                return ResourceManager.GetString("ErrorOccured", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Erreur, il n&apos;a pas été possible d&apos;ouvrir le fichier d&apos;entré.
        /// </summary>
        internal static string ErrorParseInputFile {
            get {
                return ResourceManager.GetString("ErrorParseInputFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Erreur, il n&apos;a pas été possible de retrouver la correspondance du type.
        /// </summary>
        internal static string ErrorParseInputFileType {
            get {
                return ResourceManager.GetString("ErrorParseInputFileType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Erreur, il n&apos;a pas été possible de retrouver la correspondance de la langue.
        /// </summary>
        internal static string ErrorParseLangage {
            get {
                return ResourceManager.GetString("ErrorParseLangage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Logiciel, il n&apos;a pas été possible de retrouver l&apos;identification du message.
        /// </summary>
        internal static string ErrorParseMessageIdentification {
            get {
                return ResourceManager.GetString("ErrorParseMessageIdentification", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Erreur, il n&apos;a pas été possible de créer le fichier de sortie.
        /// </summary>
        internal static string ErrorParseOutputFile {
            get {
                return ResourceManager.GetString("ErrorParseOutputFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Logiciel, il n&apos;a pas été possible de retrouver le nom de l&apos;expéditeur.
        /// </summary>
        internal static string ErrorParseSenderName {
            get {
                return ResourceManager.GetString("ErrorParseSenderName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Logiciel, il n&apos;a pas été possible de retrouver le nom du logiciel.
        /// </summary>
        internal static string ErrorParseSoftwareName {
            get {
                return ResourceManager.GetString("ErrorParseSoftwareName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Logiciel, il n&apos;a pas été possible de retrouver la version du logiciel.
        /// </summary>
        internal static string ErrorParseSoftwareVersion {
            get {
                return ResourceManager.GetString("ErrorParseSoftwareVersion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Erreur, il n&apos;a pas été possible de créer le document XML.
        /// </summary>
        internal static string ErrorWritePainFile {
            get {
                return ResourceManager.GetString("ErrorWritePainFile", resourceCulture);
            }
        }
        
        internal static string ErrorParseAddArgsFile {
            get {
                return ResourceManager.GetString("ErrorParseAddArgsFile", resourceCulture);
            }
        }
        
        internal static string ErrorAddArgsFileDoesNotExists {
            get {
                return ResourceManager.GetString("ErrorAddArgsFileDoesNotExists", resourceCulture);
            }
        }
    }
}
