/*
 * Fills the diagram of a representative node: caption and icon chosen by the representative's
 * kind, with the record's own photo taking precedence. DiagramBE creates one DrawAccounts per
 * build instance and passes the node and diagram it has already registered; no further relations
 * are built, so representatives are leaves.
 */
using Business.Accounts;
using Business.Commons.Diagram.Bind;
using Business.CRM;
using Business.Store;
using Data.VO.Accounts.Representative;
using Data.VO.CRM;
using Data.VO.Commons.Diagram;
using System;
using System.Threading.Tasks;

namespace Business.Commons.Diagram.Draw
{
    internal class DrawAccounts
    {
        private DiagramBE _diagramBE;
        /// <summary>
        /// The field is always null at this point, so the given DiagramBE is always stored.
        /// </summary>
        public DrawAccounts(DiagramBE diagramBE)
        {
            if (_diagramBE == null)
                _diagramBE = diagramBE;
        }
        internal async Task BuildRepresentativeRelations(RepresentativeVO representative, MindMapNodeVO node, DiagramVO diagram)
        {
            diagram.Value = representative;

            switch (representative.Kind)
            {
                case RepresentativeVO.Kinds.Individual:
                    // All four handled kinds use the same caption layout: kind, code and name on
                    // separate lines; only the icon differs.
                    diagram.Text = $"{representative.Kind}\nCode : {representative.Code}\nName : {representative.Name}";
                    diagram.Photo = "representative.png";
                    break;
                case RepresentativeVO.Kinds.Employee:
                    diagram.Text = $"{representative.Kind}\nCode : {representative.Code}\nName : {representative.Name}";
                    diagram.Photo = "landlord.png";
                    break;
                case RepresentativeVO.Kinds.Sender:
                    diagram.Text = $"{representative.Kind}\nCode : {representative.Code}\nName : {representative.Name}";
                    diagram.Photo = "sender.png";
                    break;
                case RepresentativeVO.Kinds.Receiver:
                    diagram.Text = $"{representative.Kind}\nCode : {representative.Code}\nName : {representative.Name}";
                    diagram.Photo = "receiver.png";
                    break;
                default:
                    // Any other kind throws after diagram.Value has already been set, and this
                    // stops the whole build.
                    throw new Exception($"Unsupported Representative kind '{representative.Kind}' for building mind map tree.");
            }

            // A non-empty photo on the representative replaces the kind icon; a null or empty
            // photo keeps it.
            if (representative.Photo?.Length > 0)
                diagram.Photo = representative.Photo;
        }
    }
}
