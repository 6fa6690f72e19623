/*
 * Logs a user in by looking them up by user name and password through UserBE. On a match it builds
 * a UserBasicDTO from the found user's fields and returns it in a ResponseDTO; with no match it
 * throws a plain exception.
 */
using AutoMapper;
using Business;
using DTO.Models;

namespace DTO.Management
{
    public class UserManager : ManagerBase
    {

        private Business.UserBE _be = new();
        public async Task<ResponseDTO> LogIn(UserLoginDTO req)
        {
            var user = await _be.GetUserBy(req.UserName, req.Password);
            if (user != null)
            { 
                var DTO = new UserBasicDTO()
                {
                    Id = user.Id,
                    LocalName = user.LocalName,
                    EnglishName = user.EnglishName,
                    Name = user.Name,
                    UserName = user.UserName,
                    Message = "You are logged in successfully",
                    Fraction = Data.CommonMethods.UserSessionManager.CurrentUserSession.Fraction,
                };
                var res = "You are logged in succsfuly";
                return new ResponseDTO { Message = res, Model = DTO };
            }
            else
                throw new Exception("Please Confirm UserName or Password");
        }
    }
}
