/*
 * Creates users and looks them up through a repository that shares the injected unit of work's
 * session. CreateUser wraps the save in begin and commit, and on any exception it rolls back
 * before rethrowing. FindUserByEmail runs HQL against the entity name User and returns the first
 * match, or null when there is none.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NHibernate;


namespace Data.DAO.FNHConfig
{


    public class UserService
    {
        private readonly IUnitOfWork _unitOfWork;
        private readonly IRepository<UserVO> _userRepository;

        public UserService(IUnitOfWork unitOfWork)
        {
            _unitOfWork = unitOfWork;
            _userRepository = new NHibernateRepository<UserVO>(_unitOfWork);
        }

        public void CreateUser(UserVO user)
        {
            try
            {
                _unitOfWork.BeginTransaction();
                _userRepository.SaveOrUpdate(user);
                _unitOfWork.Commit();
            }
            catch (Exception)
            {
                _unitOfWork.Rollback();
                throw;
            }
        }

        public UserVO FindUserByEmail(string email)
        {
            var hql = "FROM User u WHERE u.Email = :email";
            var parameters = new Dictionary<string, object>
        {
            { "email", email }
        };

            // Every matching row is loaded, and FirstOrDefault keeps the first one, or null if the
            // list is empty.
            return _userRepository.ExecuteQuery(hql, parameters).FirstOrDefault();
        }
    }

}
