using System;

namespace DranoTra.Core.SamplesSupplier
{
	/// <summary>
	/// Interface de base des objets permettant de fournir des échantillons sous la forme d'une présentation hiérarchique à partir de sources de données diverses.
	/// </summary>
	public interface ISamplesSupplier
	{
		/// <summary>
		/// Données des échantillons, ainsi que les éventuels objets produits lors de l'analyse pouvant être utiles à l'application l'ayant instancié. 
		/// </summary>
		SampleSupplierResult SampleSupplierResult { get; }

		/// <summary>
		/// Titre de la présentation.
		/// </summary>
		string Title { get; }

		/// <summary>
		/// Méthode indiquant de formater le titre automatiquement (voir la fonction ToString des objets dérivant de celui-ci)
		/// </summary>
		string GetTitle();
		
		/// <summary>
		/// Méthode permettant d'analyser les données et de formater l'objet SampleSupplierResult.
		/// </summary>
		void PopulateSamples();

		/// <summary>
		/// Durée totale des échantillons. 
		/// </summary>
		TimeSpan Duration { get; }
	}
}
